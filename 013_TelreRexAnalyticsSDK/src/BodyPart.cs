/*
 * Body part bit flags. Hands and Legs are composites: Hands = 1|2 = 3 and Legs = 4|8 = 12.
 */
using System;
using System.ComponentModel;

namespace TelreRex.Analytics.SDK;

[Flags]
public enum BodyPart
{
    NoPart = 0,
    LeftHand = 1 << 0,
    RightHand = 1 << 1,
    LeftLeg = 1 << 2,
    RightLeg = 1 << 3,
    [Description("Туловище")]
    Body = 1 << 4,
    [Description("Голова")]
    Head = 1 << 5,
    [Description("Руки")]
    Hands = LeftHand | RightHand,
    [Description("Ноги")]
    Legs = LeftLeg | RightLeg,
    /// <summary>
    /// Shoulders and Waist take bits 6 and 7, the ones after Head.
    /// </summary>
    [Description("Плечи")]
    Shoulders = 1 << 6,
    [Description("Пояс")]
    Waist = 1 << 7
}
