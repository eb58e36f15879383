using System;

namespace TelreRex.Analytics.Core;

/// <summary>
/// Underwater is set to 4, skipping 3 after Water.
/// </summary>
public enum SceneType : int
{
    Indoor,
    Outdoor,
    Water,
    Underwater = 4
}

/// <summary>
/// Bit 0 is unused: Human starts at 2, and Unclassified (0) carries no bits at all.
/// </summary>
[Flags]
public enum ObjectClassType
{
    Unclassified = 0,
    Human        = 0b0000_0010,
    Vehicle      = 0b0000_0100,
    Motobike     = 0b0000_1000,
    Bicycle      = 0b0001_0000,
    Bus          = 0b0010_0000,
    Train        = 0b0100_0000,
    Pet          = 0b1000_0000,
    Bird      = 0b0001_0000_0000,
    Stock     = 0b0010_0000_0000,
    Airplane  = 0b0100_0000_0000,
    Weapon       = 0x1_0000,
    Plate        = 0x2_0000,
    Skeleton     = 0x4_0000,
    SkeletonFace = 0x8_0000,
    SkeletonHand = 0x10_0000,
    // The later classes that the sources' demo events (014) name; their bits are ones that neither
    // this enum nor the SDK's ObjectClassType (whose bag classes run to 0x100_0000) uses.
    Truck        = 0x2000,
    Van          = 0x4000,
    Cat          = 0x8000,
    Dog          = 0x200_0000,
    Waterfowl    = 0x400_0000,
    Yellow       = 0x800_0000,
    Gesture      = 0x1000_0000,
}
