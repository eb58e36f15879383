/*
 * Marker option type for skeleton tracking, adding nothing to its base.
 */
namespace TelreRex.Analytics.Core;

public class SkeletonTrackingOption : DetectorOptionSettings;
