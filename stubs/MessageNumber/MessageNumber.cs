// Stand-in for the maker's MessageNumber module (not served): toolbar counts from every registered contributor.
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;

namespace Zalvotia.Ics.MessageNumber.Toolbars;

public class MessageNumberInfo
{
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public int Count { get; set; }
}

public interface IMessageNumberAppServiceContributor
{
    Task<MessageNumberInfo> GetInfoAsync();
}

public interface IMessageNumberAppService : IApplicationService
{
    Task<List<MessageNumberInfo>> GetListAsync();
}

public class MessageNumberAppService(IEnumerable<IMessageNumberAppServiceContributor> contributors)
    : IMessageNumberAppService, ITransientDependency
{
    public async Task<List<MessageNumberInfo>> GetListAsync()
    {
        var infos = new List<MessageNumberInfo>();
        foreach (var contributor in contributors)
        {
            var info = await contributor.GetInfoAsync();
            if (info != null)
            {
                infos.Add(info);
            }
        }

        return infos;
    }
}
