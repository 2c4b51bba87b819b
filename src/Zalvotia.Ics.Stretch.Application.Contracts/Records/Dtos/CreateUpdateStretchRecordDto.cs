/*
 * Upload payload for one record; CreateDefaultAsync maps it to a StretchRecord and each Details
 * entry to a StretchDetail.
 */
using System;
using System.Collections.Generic;

namespace Zalvotia.Ics.Stretch.Records.Dtos;

public class CreateUpdateStretchRecordDto
{
    public string DeviceNo { get; set; } = string.Empty;
    public string BridgeNo { get; set; } = string.Empty;
    public DateTime RecordTime { get; set; }
    public int StretchMode { get; set; }
    public List<CreateUpdateStretchDetailDto> Details { get; set; } = [];
}
