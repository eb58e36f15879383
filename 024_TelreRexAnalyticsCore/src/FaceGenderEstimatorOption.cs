/*
 * Marker option type for face gender estimation, adding nothing to its base.
 */
namespace TelreRex.Analytics.Core;

public class FaceGenderEstimatorOption : DetectorOptionSettings;
