/*
 * Marker option type for 3D neuro tracking, adding nothing to its base.
 */
namespace TelreRex.Analytics.Core;

public class NeuroTracking3DOption : DetectorOptionSettings;
