/*
 * Smoking detector rules: face height between 0.05 and 0.2, shown in messages as 5 and 20.
 */
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class SmokingDetectorSettingsValidator : DetectorSettingsValidator<SmokingControlDetectorSettings>
    {
        public SmokingDetectorSettingsValidator(SmokingControlDetectorSettings detectorSettings) : base(detectorSettings)
        {

            // The lambdas read DetectorSettings at check time, not at construction.
            Checkers = new IChecker[]
            {
                new MaxSizeHeightChecker(() => DetectorSettings.MaxFaceSize, 0.2f),
                new MinSizeHeightChecker(() => DetectorSettings.MinFaceSize, 0.05f),
            };
        }

    }
}
