/*
 * EF Core repository for details, registered as transient, which adds a list by record id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Zalvotia.Ics.Stretch.Records;

namespace Zalvotia.Ics.Stretch.EntityFrameworkCore.Repositories;

public class StretchDetailRepository(StretchDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<StretchDbContext, StretchDetail, Guid>(dbContext, serviceProvider), IStretchDetailRepository, ITransientDependency
{
    /// <summary>
    /// A record with no details gives an empty list; there is no paging, so every matching row is
    /// loaded.
    /// </summary>
    public Task<List<StretchDetail>> GetAllList(Guid recordId) => GetListAsync(x => x.RecordId == recordId);
}
