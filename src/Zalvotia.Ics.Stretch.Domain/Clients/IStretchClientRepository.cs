/*
 * Client repository that adds a lookup by device number, which may return null.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Stretch.Clients;

public interface IStretchClientRepository : IRepository<StretchClient, Guid>
{
    Task<StretchClient?> GetAsync(string deviceNo);
}
