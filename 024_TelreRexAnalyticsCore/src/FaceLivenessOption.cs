namespace TelreRex.Analytics.Core;

public class FaceLivenessOption : DetectorOptionSettings;
