/*
 * When a stretch temporary detail is updated and is marked submitted, it is mapped to a detail DTO
 * and sent to the upload service as a new stretch record with that detail as its only entry, under
 * the entity's tenant.
 */
using System.Threading.Tasks;
using Zalvotia.Ics.Stretch.Records;
using Zalvotia.Ics.Stretch.Records.Dtos;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;
using Volo.Abp.ObjectMapping;

namespace Zalvotia.Ics.Stretch.LocalEventHandlers;

/// <summary>
/// Handles in-process entity-updated events for StretchTemporaryDetail and is registered as a
/// transient dependency.
/// </summary>
public class StretchTemporaryDetailLocalEventHandler(
    ILogger<StretchTemporaryDetailLocalEventHandler> logger,
    IStretchDataUploadAppService service,
    IObjectMapper objectMapper) : ILocalEventHandler<EntityUpdatedEventData<StretchTemporaryDetail>>, ITransientDependency
{
    private readonly ILogger<StretchTemporaryDetailLocalEventHandler> _logger = logger;
    private readonly IStretchDataUploadAppService _service = service;

    private readonly IObjectMapper ObjectMapper = objectMapper;
    public async Task HandleEventAsync(EntityUpdatedEventData<StretchTemporaryDetail> eventData)
    {
        var entity = eventData.Entity;
        // Only updates of submitted details are copied, and each update submits the detail once.
        if (entity.IsSubmited)
        {
            // Mapping first lets the record header and its single detail share the same device,
            // bridge, time and mode values.
            var dto = ObjectMapper.Map<StretchTemporaryDetail, CreateUpdateStretchDetailDto>(entity);
            await _service.CreateDefaultAsync(entity.TenantId, new CreateUpdateStretchRecordDto
            {
                DeviceNo = dto.DeviceNo,
                BridgeNo = dto.BridgeNo,
                RecordTime = dto.RecordTime,
                StretchMode = dto.StretchMode,
                Details = [dto]
            });
        }
    }
}
