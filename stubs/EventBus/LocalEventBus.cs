// Stand-in for Volo.Abp.EventBus (not served): each event goes to every handler of a type it is assignable to.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.EventBus.Local;

public interface ILocalEventBus
{
    Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class;
}

public class LocalEventBusOptions
{
    public List<Type> Handlers { get; } = [];
}

public class LocalEventBus(IServiceProvider serviceProvider, IOptions<LocalEventBusOptions> options) : ILocalEventBus, ITransientDependency
{
    public static bool IsHandlerInterface(Type type) =>
        type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ILocalEventHandler<>);

    /// <summary>
    /// Runs matching handlers at once; ABP by default waits for an active unit of work to complete
    /// first.
    /// </summary>
    public async Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class
    {
        foreach (var handlerType in options.Value.Handlers)
        {
            foreach (var handlerInterface in handlerType.GetInterfaces())
            {
                if (IsHandlerInterface(handlerInterface) && handlerInterface.GenericTypeArguments[0].IsInstanceOfType(eventData))
                {
                    var handler = serviceProvider.GetRequiredService(handlerType);
                    await (Task)handlerInterface.GetMethod("HandleEventAsync")!.Invoke(handler, [eventData])!;
                }
            }
        }
    }
}
