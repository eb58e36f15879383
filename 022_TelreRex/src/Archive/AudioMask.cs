/*
 * Byte-sized bit flags whose values are distinct powers of two, so they combine with bitwise OR.
 */
using System;

namespace TelreRex.Archive
{
    [Flags]
    internal enum AudioMask : byte
    {
        None = 0,
        MotherboardAudio1 = 1,
        MotherboardAudio2 = 2,
        ComPortDevices = 4,
        Log = 8,
        Analytics = 16,
    }
}
