// Stand-in for Volo.Abp.MultiTenancy (not served): the current scope's tenant, switched by Change.
using System;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.MultiTenancy;

public interface IMultiTenant
{
    Guid? TenantId { get; set; }
}

public interface ICurrentTenant
{
    Guid? Id { get; }

    IDisposable Change(Guid? id);
}

public class CurrentTenant : ICurrentTenant, IScopedDependency
{
    public Guid? Id { get; private set; }

    public IDisposable Change(Guid? id)
    {
        var previousId = Id;
        Id = id;
        return new DisposeAction(() => Id = previousId);
    }
}
