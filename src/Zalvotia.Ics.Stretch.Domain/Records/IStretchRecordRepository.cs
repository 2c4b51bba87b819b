/*
 * Plain record repository; it adds nothing to the generic one.
 */
using System;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Stretch.Records;

public interface IStretchRecordRepository : IRepository<StretchRecord, Guid>;
