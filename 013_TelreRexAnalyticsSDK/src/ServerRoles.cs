/*
 * Bit-flag role values; Admin is zero, the value with no bits set.
 */
using System;

namespace TelreRex.Analytics.SDK
{
    [Flags]
    public enum ServerRoles
    {
        Admin = 0,
        User = 1
    }
}
