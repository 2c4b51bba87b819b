/*
 * Alarm flags that combine bitwise; None means no alarm.
 */
using System;

namespace Zalvotia.Ics.Stretch.Enums;

[Flags]
public enum StretchAlarmType
{
    None = 0,
    Elongation = 1,
    Load = 2,
    AnchorStress = 4
}
