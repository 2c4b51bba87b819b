using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Stretch.Clients;

public interface IStretchClientRepository : IRepository<StretchClient, Guid>
{
    /// <summary>
    /// Returns null when no client has that device.
    /// </summary>
    Task<StretchClient?> GetAsync(string deviceNo);
}
