/*
 * CreateAsync marks an existing temporary detail as submitted, once. CreateDefaultAsync stores an
 * uploaded record with its details under an explicit tenant. It maps the DTOs, passes each detail
 * with the client's anchor stress limit to StretchAlarmHelper.Check and then checks the record
 * with all details. It inserts the record before the details so that each detail can take the
 * record's Id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.Stretch.Clients;
using Zalvotia.Ics.Stretch.Records.Dtos;

namespace Zalvotia.Ics.Stretch.Records;

public class StretchDataUploadAppService(
    IStretchClientRepository clientRepository,
    IStretchRecordRepository recordRepository,
    IStretchDetailRepository detailRepository,
    IStretchTemporaryDetailRepository temporaryDetailRepository)
    : StretchAppService, IStretchDataUploadAppService
{
    // StretchTemporaryDetailLocalEventHandler files the saved change.
    public virtual async Task CreateAsync(StretchTemporaryDetailDto input)
    {
        // Only input.Id is used; every other field of the DTO is ignored.
        var temporaryDetail = await temporaryDetailRepository.GetAsync(input.Id);
        // A detail that is already submitted is left alone, so repeated calls save nothing more.
        if (temporaryDetail.IsSubmited)
        {
            return;
        }

        temporaryDetail.IsSubmited = true;
        await temporaryDetailRepository.UpdateAsync(temporaryDetail);
    }

    public virtual async Task<StretchRecordDto> CreateDefaultAsync(Guid? tenantId, CreateUpdateStretchRecordDto input)
    {
        // All lookups and inserts below run in the given tenant, and the previous tenant returns
        // when the block ends.
        using (CurrentTenant.Change(tenantId))
        {
            // This is null when no client has that device number; the record then gets no
            // ClientId, and the stress limit passed below is 0.
            var client = await clientRepository.GetAsync(input.DeviceNo);
            var record = ObjectMapper.Map<CreateUpdateStretchRecordDto, StretchRecord>(input);
            // TenantId and ClientId are set after mapping because the input DTO has neither.
            record.TenantId = tenantId;
            record.ClientId = client?.Id;

            var details = input.Details.Select(ObjectMapper.Map<CreateUpdateStretchDetailDto, StretchDetail>).ToList();
            foreach (var detail in details)
            {
                StretchAlarmHelper.Check(detail, client?.MaxAnchorStress ?? 0);
            }

            // This runs after the per-detail loop, so the details it receives have already been
            // through their own check.
            StretchAlarmHelper.Check(record, details);
            // The record goes in first, because the loop below copies record.Id into each detail.
            await recordRepository.InsertAsync(record);
            foreach (var detail in details)
            {
                detail.RecordId = record.Id;
                await detailRepository.InsertAsync(detail);
            }

            // Only the record is returned; the stored details are not part of the result.
            return ObjectMapper.Map<StretchRecord, StretchRecordDto>(record);
        }
    }
}
