/*
 * Tests StretchAlarmHelper.Check in two forms: one judges a single StretchDetail against a maximum
 * anchor stress and sets its margin, alarm flags and IsQualified, and the other combines the flags
 * of a record's details into the record. The Check helper builds one detail with fixed theory
 * values, runs the check, and asserts that the detail is qualified exactly when no alarm flag is
 * set. Each test then only names the flags it expects.
 */
using Xunit;
using Zalvotia.Ics.Stretch.Enums;
using Zalvotia.Ics.Stretch.Records;

namespace Zalvotia.Ics.Stretch;

public class StretchAlarmHelperTests
{
    /// <summary>
    /// Theory elongation and load are both 100, so the arguments read directly as percents of
    /// theory: 106 is a 6% overrun and 95 is 5% under. AnchorStress2 and the two 100% loads stay
    /// fixed at 102, 110 and 120, and anchorStress1 defaults to 0.
    /// </summary>
    private static StretchAlarmType Check(double maxAnchorStress, double elongation = 100, double load = 100, double anchorStress1 = 0)
    {
        var detail = new StretchDetail
        {
            HoleLocation = "N1", TheoryElongation = 100, ActualElongation = elongation, TheoryLoad = 100, ActualLoad = load,
            AnchorStress1 = anchorStress1, AnchorStress2 = 102, A1100Load = 110, A2100Load = 120
        };
        StretchAlarmHelper.Check(detail, maxAnchorStress);
        // This link between IsQualified and an empty alarm holds in every case below, so a test
        // that only asserts the flags still checks qualification.
        Assert.Equal(detail.AlarmType == StretchAlarmType.None, detail.IsQualified);
        return detail.AlarmType;
    }

    /// <summary>
    /// An empty location and one containing %50 are expected to skip the check. Even a 50%
    /// elongation overrun (150 against 100) then leaves margin 0, no alarm and a qualified detail,
    /// and the limit of 1 plays no part.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("N1%50")]
    public void Empty_or_percent_fifty_location_passes_with_zero_margin(string holeLocation)
    {
        var detail = new StretchDetail { HoleLocation = holeLocation, TheoryElongation = 100, ActualElongation = 150 };
        StretchAlarmHelper.Check(detail, 1);
        Assert.Equal((0, StretchAlarmType.None, true), (detail.ElongationMargin, detail.AlarmType, detail.IsQualified));
    }

    /// <summary>
    /// A limit of 0 switches the anchor stress check off (see the next test), which isolates
    /// elongation and load. Exactly 6% and 5% pass, while 7% elongation and 5.5% load raise both
    /// flags in one result.
    /// </summary>
    [Fact]
    public void Elongation_beyond_six_and_load_beyond_five_percent_alarm_together()
    {
        Assert.Equal(StretchAlarmType.None, Check(0, elongation: 106, load: 95));
        Assert.Equal(StretchAlarmType.Elongation | StretchAlarmType.Load, Check(0, elongation: 93, load: 105.5));
    }

    /// <summary>
    /// A limit of 5 passes an AnchorStress1 of 104, while a limit of 1 alarms at 100.5. An
    /// AnchorStress1 left at 0 still alarms under a limit of 5, which the test name puts down to
    /// falling back to the 100% load. A limit of 0 turns the check off entirely.
    /// </summary>
    [Fact]
    public void Anchor_stress_falls_back_to_the_100_percent_load_and_a_zero_limit_skips_it()
    {
        Assert.Equal(StretchAlarmType.None, Check(5, anchorStress1: 104));
        Assert.Equal(StretchAlarmType.AnchorStress, Check(1, anchorStress1: 100.5));
        Assert.Equal(StretchAlarmType.AnchorStress, Check(5));
        Assert.Equal(StretchAlarmType.None, Check(0));
    }

    /// <summary>
    /// The record takes the union of all its details' flags and fails if any flag is set. A second
    /// call with no details resets the same record to None and qualified, so each call overwrites
    /// the record's earlier result rather than adding to it.
    /// </summary>
    [Fact]
    public void Record_takes_every_kind_its_details_have_and_passes_with_none()
    {
        var record = new StretchRecord();
        StretchAlarmHelper.Check(record, [new() { AlarmType = StretchAlarmType.Elongation | StretchAlarmType.Load }, new() { AlarmType = StretchAlarmType.AnchorStress }]);
        Assert.Equal((StretchAlarmType.Elongation | StretchAlarmType.Load | StretchAlarmType.AnchorStress, false), (record.AlarmType, record.IsQualified));
        StretchAlarmHelper.Check(record, []);
        Assert.Equal((StretchAlarmType.None, true), (record.AlarmType, record.IsQualified));
    }
}
