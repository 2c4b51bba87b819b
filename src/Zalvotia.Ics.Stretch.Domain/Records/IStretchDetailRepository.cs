/*
 * Detail repository that adds GetAllList, which returns every detail whose RecordId matches.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Stretch.Records;

public interface IStretchDetailRepository : IRepository<StretchDetail, Guid>
{
    Task<List<StretchDetail>> GetAllList(Guid recordId);
}
