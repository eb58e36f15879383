namespace TelreRex.Analytics.Core;

public class DynamicModeOption : DetectorOptionSettings;
