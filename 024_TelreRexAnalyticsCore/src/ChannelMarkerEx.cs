using System.Text.RegularExpressions;

namespace TelreRex.Analytics.Core;

public static class ChannelMarkerEx
{
    public static string GetHost(this ChannelMarker marker)
    {
        // Markers that contain this substring, or that fail the pattern, give an empty string.
        if (marker.AsString().Contains("nvaid")) return string.Empty;
        
        var markerPattern = @"nvid://([^/]+)/";

        var match = Regex.Match(marker.AsString(), markerPattern);

        if (match.Success)
        {
            return match.Groups[1].Value;
        }
        return string.Empty;
    }
}
