/*
 * Count condition: Min (0) means fewer objects than the set number, and Max (1) means more.
 */
using System;
using System.ComponentModel;

namespace TelreRex.Analytics.SDK;

[Flags]
public enum ClassCountingConditionType
{
    [Description("Количество объектов меньше заданного")]
    Min = 0,

    [Description("Количество объектов больше заданного")]
    Max = 1,
}
