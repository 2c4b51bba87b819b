/*
 * List input for temporary details: paging and sorting plus nullable filters over fields of
 * StretchTemporaryDetail.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Stretch.Records.Dtos;

public class StretchTemporaryDetailGetListInput : PagedAndSortedResultRequestDto
{
    public string? DeviceNo { get; set; }
    public Guid? RecordId { get; set; }
    public DateTime? RecordTime { get; set; }
    public string? BridgeNo { get; set; }
    public string? HoleLocation { get; set; }
    public string? Hole { get; set; }
    public bool? IsQualified { get; set; }
    public int? StretchMode { get; set; }
}
