/*
 * Exposes a settable maximum realtime delay and a TimeDifference whose setter is protected.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.TelreRex;

public interface IImageQueue
{
    TimeSpan MaxRealtimeDelay { get; set; }
    TimeSpan TimeDifference { get; protected set; }
}
