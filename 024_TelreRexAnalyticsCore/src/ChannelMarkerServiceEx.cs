/*
 * Resolves a channel marker from a bus message, a frame result or a channel ID. Each overload
 * narrows down to the channel ID, which becomes the string key the marker service looks up.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public static class ChannelMarkerServiceEx
    {
        public static ChannelMarker GetMarker(this IChannelMarkerService markerService, ChannelBusMessage result)
        {
            return GetMarker(markerService, result.FrameResult);
        }

        public static ChannelMarker GetMarker(this IChannelMarkerService markerService, FrameResult result)
        {
            return GetMarker(markerService, result.ChannelID);
        }

        public static ChannelMarker GetMarker(this IChannelMarkerService markerService, int channelID)
        {
            return markerService.GetMarker(HotInt.ToString(channelID));
        }
    }

    internal static class HotInt
    {
        /// <summary>
        /// Filled only in the static constructor with strings for 0 to 63 and read afterward; other
        /// values, such as 64 or -1, are formatted on every call.
        /// </summary>
        private static readonly Dictionary<int, string> FastPath = new Dictionary<int, string>();

        static HotInt()
        {
            for (var i = 0; i < 64; ++i)
            {
                FastPath[i] = i.ToString();
            }
        }

        public static string ToString(int value)
        {
            return FastPath.TryGetValue(value, out var str) ? str : value.ToString();
        }
    }
}
