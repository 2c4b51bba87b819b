/*
 * EF Core repository for clients, registered as transient through ITransientDependency, which adds
 * a lookup by device number.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Zalvotia.Ics.Stretch.Clients;

namespace Zalvotia.Ics.Stretch.EntityFrameworkCore.Repositories;

public class StretchClientRepository(StretchDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<StretchDbContext, StretchClient, Guid>(dbContext, serviceProvider), IStretchClientRepository, ITransientDependency
{
    public async Task<StretchClient?> GetAsync(string deviceNo)
    {
        // Exact match with no ordering: it returns null when no client has the number, and if
        // several clients share it, which one comes back is not fixed.
        return await (await GetQueryableAsync()).FirstOrDefaultAsync(x => x.DeviceNo == deviceNo);
    }
}
