/*
 * EF Core repository for records, registered as transient through ITransientDependency; it adds no
 * members.
 */
using System;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Zalvotia.Ics.Stretch.Records;

namespace Zalvotia.Ics.Stretch.EntityFrameworkCore.Repositories;

public class StretchRecordRepository(StretchDbContext dbContext, IServiceProvider serviceProvider)
    : EfCoreRepository<StretchDbContext, StretchRecord, Guid>(dbContext, serviceProvider), IStretchRecordRepository, ITransientDependency;
