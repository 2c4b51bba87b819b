/*
 * EF Core repository for temporary details, registered as transient through ITransientDependency;
 * it adds no members.
 */
using System;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Zalvotia.Ics.Stretch.Records;

namespace Zalvotia.Ics.Stretch.EntityFrameworkCore.Repositories;

public class StretchTemporaryDetailRepository(StretchDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<StretchDbContext, StretchTemporaryDetail, Guid>(dbContext, serviceProvider), IStretchTemporaryDetailRepository, ITransientDependency;
