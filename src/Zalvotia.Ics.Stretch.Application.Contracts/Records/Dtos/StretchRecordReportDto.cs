/*
 * Record counts for a day, split into qualified and unqualified, returned by the report methods.
 */
using System;

namespace Zalvotia.Ics.Stretch.Records.Dtos;

public class StretchRecordReportDto
{
    public DateTime Day { get; set; }
    public int Count { get; set; }
    public int QualifiedCount { get; set; }
    public int UnQualifiedCount { get; set; }
}
