/*
 * Record service: paged and filtered reads, plus closing, resetting, counts, reports, an alert
 * count, requalifying, retransmission and an alarm check per client. Through the host's generic
 * route, each of CloseAsync's eight parameters comes from the body property of the same name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.Stretch.Records.Dtos;

namespace Zalvotia.Ics.Stretch.Records;

public interface IStretchRecordAppService
    : IReadOnlyAppService<StretchRecordDto, Guid, StretchRecordPagedAndSortedResultRequestDto>
{
    Task<StretchRecordDto> CloseAsync(Guid id, bool isClosed, Guid? closerId,
        string closerName, DateTime closeTime, string reason, string treatmentMethod, string result);

    Task<StretchRecordDto> ResetDataAsync(Guid id);

    Task<StretchRecordCountDto> GetCountAsync();

    Task<List<StretchRecordReportDto>> GetReportListAsync();

    Task<int> GetAlertCountAsync();

    Task RefreshIsQualifiedAsync(Guid recordId);

    Task<StretchRecordReportDto> GetCountReportAsync(DateTime startTime, DateTime endTime);

    Task RetransmissionAsync(Guid id);

    Task CheckAlarmAsync(Guid clientId);
}
