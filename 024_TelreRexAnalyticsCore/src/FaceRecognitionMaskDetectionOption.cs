namespace TelreRex.Analytics.Core;

public class FaceRecognitionMaskDetectionOption : DetectorOptionSettings;
