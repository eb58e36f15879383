/*
 * Flag set of body parts: Hands is 3, Legs is 12, and All combines the six parts into 63.
 */
namespace TelreRex.Analytics.Core;

[Flags]
public enum BodyPart
{
    NoPart = 0,
    LeftHand = 1,
    RightHand = 1 << 1,
    LeftLeg = 1 << 2,
    RightLeg = 1 << 3,
    Body = 1 << 4,
    Head = 1 << 5,
    Hands = LeftHand | RightHand,
    Legs = LeftLeg | RightLeg,
    All = Hands | Legs | Body | Head,
}
