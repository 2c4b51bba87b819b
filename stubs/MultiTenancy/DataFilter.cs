// Stand-in for Volo.Abp.Data (not served): data filters of the current scope, on unless disabled.
using System;
using System.Collections.Generic;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Data;

public interface IDataFilter
{
    IDisposable Disable<TFilter>() where TFilter : class;

    bool IsEnabled<TFilter>() where TFilter : class;
}

public class DataFilter : IDataFilter, IScopedDependency
{
    /// <summary>
    /// Held per DI scope, whereas ABP keeps filter state per async flow.
    /// </summary>
    private readonly HashSet<Type> _disabledFilters = [];

    public IDisposable Disable<TFilter>() where TFilter : class
    {
        return _disabledFilters.Add(typeof(TFilter))
            ? new DisposeAction(() => _disabledFilters.Remove(typeof(TFilter)))
            : NullDisposable.Instance;
    }

    public bool IsEnabled<TFilter>() where TFilter : class => !_disabledFilters.Contains(typeof(TFilter));
}
