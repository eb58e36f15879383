using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core;

public static class UniqueMarkerFactory
{
    public static class CreateFor
    {
        private static string GetStringMarker(string scheme, string serverID, int channelID) => $"{scheme}://{serverID}/{channelID}";

        public static string NoTelreRexChannel(IConfigurationProvider configuration, int analyticsChannelID)
        {
            // The "nvaid" scheme keeps these markers apart from TelreRexChannel markers with the
            // same numbers.
            return GetStringMarker("nvaid", configuration.ServerId.ToString(), analyticsChannelID);
        }

        public static string TelreRexChannel(string inn, int channelID)
        {
            return GetStringMarker("nvid", inn, channelID);
        }
    }
}
