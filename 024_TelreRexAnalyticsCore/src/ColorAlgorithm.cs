/*
 * Flags, so HSV | LAB (3) selects both algorithms, while Default sets no bit.
 */
using System;

namespace TelreRex.Analytics.Core
{
    [Flags]
    public enum ColorAlgorithm
    {
        Default = 0,
        HSV = 0x1,
        LAB = 0x2
    }
}
