namespace TelreRex.Analytics.Core;

public class NeuroTrackingOption : DetectorOptionSettings;
