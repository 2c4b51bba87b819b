// Stand-in for Volo.Abp.EventBus's distributed bus: with no broker here, each event is logged as JSON.
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Json;

namespace Volo.Abp.EventBus.Distributed;

public interface IDistributedEventBus
{
    Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class;
}

public class LoggingDistributedEventBus(ILogger<LoggingDistributedEventBus> logger, IJsonSerializer jsonSerializer)
    : IDistributedEventBus, ITransientDependency
{
    public Task PublishAsync<TEvent>(TEvent eventData) where TEvent : class
    {
        logger.LogInformation("Distributed event {EventType}: {EventData}", typeof(TEvent).Name, jsonSerializer.Serialize(eventData));
        return Task.CompletedTask;
    }
}
