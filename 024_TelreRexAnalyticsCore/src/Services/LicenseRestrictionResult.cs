/*
 * Pairs the license-filtered channels with the ids of channels that lost a detector.
 */
using TelreRex.Analytics.Core.Configuration;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Services;

public record LicenseRestrictionResult(
    IReadOnlyDictionary<int, Channel> Channels,
    HashSet<int> UnlicensedChannelsIds);
