/*
 * Grades stretch results against their theoretical values. The detail overload sets a detail's
 * elongation margin, alarm flags and qualification. The record overload rolls those flags up into
 * the record, reading each detail's AlarmType and IsQualified, so details must be checked first.
 */
using Zalvotia.Ics.Stretch.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalvotia.Ics.Stretch.Records;

public class StretchAlarmHelper
{
    /// <summary>
    /// Margins are percent deviations from the theory value. For example, actual elongation 106
    /// against theory 100 gives 6, which is within ±6. Load 105.5 against 100 gives 5.5, which is
    /// over ±5, so Load is flagged.
    /// </summary>
    public static void Check(StretchDetail detail, double maxAnchorStress)
    {
        // An empty hole location, or one whose Right(3) value is "%50", skips every check and
        // counts as qualified with a zero margin.
        if (string.IsNullOrEmpty(detail.HoleLocation) ||
            (detail.HoleLocation.Length > 3 && detail.HoleLocation.Right(3) == "%50"))
        {
            detail.ElongationMargin = 0;
            detail.AlarmType = StretchAlarmType.None;
            detail.IsQualified = true;
            return;
        }

        detail.ElongationMargin = GetMargin(detail.ActualElongation, detail.TheoryElongation);
        var loadMargin = GetMargin(detail.ActualLoad, detail.TheoryLoad);

        //Check elongation
        var alarm1 = (Math.Abs(detail.ElongationMargin) <= 6) ?
              StretchAlarmType.None : StretchAlarmType.Elongation;

        //Check load
        var alarm2 = (Math.Abs(loadMargin) <= 5) ?
          StretchAlarmType.None : StretchAlarmType.Load;

        //Check anchor stress
        StretchAlarmType alarm3 = StretchAlarmType.None;
        // A limit of zero or less turns this check off. Otherwise each side uses its anchor
        // stress, or its A1100Load/A2100Load value when the stress is not positive, and both sides
        // must stay within the limit.
        if (maxAnchorStress > 0)
        {
            alarm3 = (GetMarginAbs(detail.AnchorStress1 > 0 ? detail.AnchorStress1 : detail.A1100Load, detail.TheoryLoad) <= maxAnchorStress
                && GetMarginAbs(detail.AnchorStress2 > 0 ? detail.AnchorStress2 : detail.A2100Load, detail.TheoryLoad) <= maxAnchorStress) ?
                    StretchAlarmType.None : StretchAlarmType.AnchorStress;
        }

        detail.AlarmType = alarm1 | alarm2 | alarm3;
        detail.IsQualified = detail.AlarmType == StretchAlarmType.None;
    }

    public static void Check(StretchRecord record, List<StretchDetail> details)
    {
        var alarm1 = details.Any(d => (d.AlarmType & StretchAlarmType.Elongation) > 0) ?
            StretchAlarmType.Elongation : StretchAlarmType.None;

        var alarm2 = details.Any(d => (d.AlarmType & StretchAlarmType.Load) > 0) ?
          StretchAlarmType.Load : StretchAlarmType.None;

        var alarm3 = details.Any(d => (d.AlarmType & StretchAlarmType.AnchorStress) > 0) ?
          StretchAlarmType.AnchorStress : StretchAlarmType.None;

        record.AlarmType = alarm1 | alarm2 | alarm3;
        // An empty detail list leaves the record qualified with no alarm flags.
        record.IsQualified = !details.Any(x => !x.IsQualified);
    }

    private static double GetMargin(double v1, double v2)
    {
        // A zero theory value yields 0, so the reading passes instead of dividing by zero.
        return v2 == 0 ? 0 : (v1 - v2) * 100 / v2;
    }

    private static double GetMarginAbs(double v1, double v2)
    {
        return Math.Abs(GetMargin(v1, v2));
    }
}
