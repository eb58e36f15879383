/*
 * Converts SDK parking event properties into client ParkingProperties; null input gives null, and
 * a channel that converts to null becomes Marker.Empty.
 */
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

public static class ParkingHelper
{
    public static ParkingProperties ConvertProperties(this ParkingEventProperties properties)
    {
        if (properties == null)
            return null;

        var channel = TypeConverters.ConvertMarker(properties.Channel) ?? Marker.Empty;
        return new ParkingProperties(properties.Timestamp, properties.TraceID, channel);
    }
}
