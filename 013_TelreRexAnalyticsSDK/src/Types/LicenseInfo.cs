/*
 * License data: a demo flag, a nullable expiry, a channel limit and a per-detector-type count.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK.Types
{
    public class LicenseInfo
    {
        public bool IsDemo { get; set; } 

        public DateTime? ExpiresAt { get; set; }

        public int MaxChannelsCount { get; set; }

        public Dictionary<AnalyticsDetectorType, int> AvailableDetectors { get; set; }
    }
}
