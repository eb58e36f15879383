/*
 * Bit flags; Both sets Inside and Outside, and Default sets neither.
 */
using System;

namespace TelreRex.Analytics.Core
{
    [Flags]
    public enum CrossType
    {
        Default = 0,

        Inside = 1 << 0,

        Outside = 1 << 1,

        Both = Inside | Outside
    }
}
