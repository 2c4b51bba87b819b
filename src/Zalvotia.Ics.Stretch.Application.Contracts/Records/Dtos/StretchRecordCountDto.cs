/*
 * Four record counters returned by IStretchRecordAppService.GetCountAsync.
 */
namespace Zalvotia.Ics.Stretch.Records.Dtos;

public class StretchRecordCountDto
{
    public int Today { get; set; }
    public int Month { get; set; }
    public int All { get; set; }
    public int Qualified { get; set; }
}
