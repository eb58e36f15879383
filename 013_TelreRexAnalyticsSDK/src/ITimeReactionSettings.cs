/*
 * Lets a settings type expose ReactionTime as a TimeSpan, so the unit travels with the value.
 */
using System;

namespace TelreRex.Analytics.SDK
{
    public interface ITimeReactionSettings
    {
        TimeSpan ReactionTime { get; set; }
    }
}
