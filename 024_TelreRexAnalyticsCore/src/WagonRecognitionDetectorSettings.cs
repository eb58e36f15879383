/*
 * Wagon recognition detector settings, adding nothing to number-recognition settings.
 */
namespace TelreRex.Analytics.SDK
{
    public class WagonRecognitionDetectorSettings : NumberRecognitionDetectorSettings
    {
        public WagonRecognitionDetectorSettings()
        {
        }
    }
}
