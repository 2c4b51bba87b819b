/*
 * Output form of StretchRecord without TenantId, plus ClientName, which the entity does not have.
 * The closing fields match the parameters of CloseAsync, and CreateDefaultAsync returns this type
 * for a newly stored record.
 */
using System;
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.Stretch.Enums;

namespace Zalvotia.Ics.Stretch.Records.Dtos;

public class StretchRecordDto : EntityDto<Guid>
{
    public Guid? ClientId { get; set; }
    public string DeviceNo { get; set; } = string.Empty;
    public string BridgeNo { get; set; } = string.Empty;
    public DateTime RecordTime { get; set; }
    public int StretchMode { get; set; }
    public StretchAlarmType AlarmType { get; set; }
    public bool IsQualified { get; set; }
    public bool IsClosed { get; set; }
    public Guid? CloserId { get; set; }
    public string? CloserName { get; set; }
    public DateTime? CloseTime { get; set; }
    public string? Reason { get; set; }
    public string? TreatmentMethod { get; set; }
    public string? Result { get; set; }
    public string? ClientName { get; set; }
}
