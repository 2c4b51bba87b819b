/*
 * Upload entry points, exposed by the host as StretchDataUpload/Create and
 * StretchDataUpload/CreateDefault.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Stretch.Records.Dtos;

namespace Zalvotia.Ics.Stretch.Records;

public interface IStretchDataUploadAppService : IApplicationService
{
    Task CreateAsync(StretchTemporaryDetailDto input);

    Task<StretchRecordDto> CreateDefaultAsync(Guid? tenantId, CreateUpdateStretchRecordDto input);
}
