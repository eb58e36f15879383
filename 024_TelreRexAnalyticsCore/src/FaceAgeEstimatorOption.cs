/*
 * Marker option type for face age estimation, adding nothing to its base.
 */
namespace TelreRex.Analytics.Core;

public class FaceAgeEstimatorOption : DetectorOptionSettings;
