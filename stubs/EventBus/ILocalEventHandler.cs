// Stand-in for Volo.Abp.EventBus (not served).
using System.Threading.Tasks;

namespace Volo.Abp.EventBus;

public interface ILocalEventHandler<in TEvent>
{
    Task HandleEventAsync(TEvent eventData);
}
