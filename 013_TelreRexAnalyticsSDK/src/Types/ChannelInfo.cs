using System;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Describes one analytics channel as the server lists it. Index is the channel's number on the
    /// server.
    /// </summary>
    public class ChannelInfo
    {
        /// <summary>
        /// Номер в сервере
        /// </summary>
        public int Index { get; set; }

        public string Name { get; set; }

        public bool IsEnabled { get; set; }

        public string Source { get; set; }

        public WorkingStatusInfo Status { get; set; }

        /// <summary>
        /// The detectors that the channel runs, and their drawn settings.
        /// </summary>
        public IReadOnlyList<AnalyticsDetectorType> Detectors { get; set; } = [];

        public IReadOnlyList<AnalyticsDetectorsSettings> DetectorsSettings { get; set; } = [];
    }
}
