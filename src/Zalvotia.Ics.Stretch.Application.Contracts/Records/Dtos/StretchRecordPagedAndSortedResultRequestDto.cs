/*
 * Record list input that adds optional filters to paging and sorting. IsQualified and IsClosed are
 * nullable ints here, although the record fields they match are bools.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Stretch.Records.Dtos;

public class StretchRecordPagedAndSortedResultRequestDto : PagedAndSortedResultRequestDto
{
    public int? IsQualified { get; set; }
    public int? IsClosed { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
    public string? DeviceNo { get; set; }
    public string? BridgeNo { get; set; }
    public Guid? ClientId { get; set; }
}
