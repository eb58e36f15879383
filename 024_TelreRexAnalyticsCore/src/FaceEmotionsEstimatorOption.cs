/*
 * Marker option type for face emotion estimation, adding nothing to its base.
 */
namespace TelreRex.Analytics.Core;

public class FaceEmotionsEstimatorOption : DetectorOptionSettings;
