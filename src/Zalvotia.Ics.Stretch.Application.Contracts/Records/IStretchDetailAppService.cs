/*
 * Read-only detail access, plus GetAllListAsync, which takes only a record id and no paging input.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Stretch.Records.Dtos;

namespace Zalvotia.Ics.Stretch.Records;

public interface IStretchDetailAppService : IReadOnlyAppService<StretchDetailDto, Guid, PagedAndSortedResultRequestDto>
{
    Task<List<StretchDetailDto>> GetAllListAsync(Guid recordId);
}
