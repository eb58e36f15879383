/*
 * License description with no JSON attributes. Every dictionary starts empty rather than null,
 * ExpiresAt starts null and MaxChannelsCount starts at 0. IsDemo and AvailableDetectors are marked
 * obsolete in favour of Type and ExtendedAvailableDetectors. LicenseCheckingInfo carries a list of
 * error strings that starts empty.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public class LicenseInfo
    {
        [Obsolete("Информация о том что это демо-лицензия теперь содержится в Type")]
        public bool IsDemo { get; set; } = false;

        public LicenseType Type { get; set; }
        public DateTime? ExpiresAt { get; set; } = null;
        public int MaxChannelsCount { get; set; } = 0;

        [Obsolete("Используйте ExtendedAvailableDetectors")]
        public Dictionary<AnalyticsDetectorType, int> AvailableDetectors { get; set; } = new Dictionary<AnalyticsDetectorType, int>();
        public Dictionary<AnalyticsDetectorType, DetectorDescription> ExtendedAvailableDetectors { get; set; } = new Dictionary<AnalyticsDetectorType, DetectorDescription>();
        public Dictionary<AnalyticsDetectorType, int> UseDetectors { get; set; } = new Dictionary<AnalyticsDetectorType, int>();
        public Dictionary<AnalyticsDetectorOption, int> AvailableOptions { get; set; } = new Dictionary<AnalyticsDetectorOption, int>();
        public Dictionary<AnalyticsReportType, int> AvailableReports { get; set; } = new Dictionary<AnalyticsReportType, int>();
    }

    public class LicenseCheckingInfo
    {
        /// <summary>
        /// Starts as an empty collection, so callers can read Count without a null check.
        /// </summary>
        public IReadOnlyList<string> Errors { get; set; } = [];
    }
}
