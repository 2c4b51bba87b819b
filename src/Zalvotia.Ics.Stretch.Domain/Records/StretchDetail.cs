/*
 * One stored hole of a record, linked only through RecordId, with no navigation property, and not
 * tenant-scoped itself, unlike StretchRecord. ElongationMargin, AlarmType and IsQualified are
 * absent from the upload DTO, so they get their values after mapping; in CreateDefaultAsync the
 * step in between is StretchAlarmHelper.Check.
 */
using System;
using Volo.Abp.Domain.Entities;
using Zalvotia.Ics.Stretch.Enums;

namespace Zalvotia.Ics.Stretch.Records;

public class StretchDetail : Entity<Guid>
{
    public Guid RecordId { get; set; }
    public string DeviceNo { get; set; } = string.Empty;
    public string BridgeNo { get; set; } = string.Empty;
    public DateTime RecordTime { get; set; }
    public int StretchMode { get; set; }
    public string HoleLocation { get; set; } = string.Empty;
    public string Hole { get; set; } = string.Empty;
    public double TheoryElongation { get; set; }
    public double ActualElongation { get; set; }
    public double ElongationMargin { get; set; }
    public double TheoryLoad { get; set; }
    public double ActualLoad { get; set; }
    public double AnchorStress1 { get; set; }
    public double AnchorStress2 { get; set; }
    public double A1100Load { get; set; }
    public double A2100Load { get; set; }
    public StretchAlarmType AlarmType { get; set; }
    public bool IsQualified { get; set; }
    /// <summary>
    /// The curves are held as strings here, while the DTOs carry them as lists of double arrays.
    /// </summary>
    public string? Data1 { get; set; }
    public string? Data2 { get; set; }
}
