/*
 * Hard-hat detector rules: person height between 0.12 and 0.4, every colour bright enough, and
 * every two colours clearly distinct.
 */
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class HardhatDetectorSettingsValidator : DetectorSettingsValidator<HardhatControlDetectorSettings>
    {
        public HardhatDetectorSettingsValidator(HardhatControlDetectorSettings detectorSettings) : base(detectorSettings)
        {
            // The lambdas read DetectorSettings when Check runs, so a newly assigned settings
            // object is the one tested.
            Checkers = new IChecker[]
            {
                new MaxSizeHeightChecker(() => DetectorSettings.MaxHumanSize, 0.4f),
                new MinSizeHeightChecker(() => DetectorSettings.MinHumanSize, 0.12f),
                new MinColorChecker(() => DetectorSettings.Colors, 190),
                new MinColorPackChecker(() => DetectorSettings.Colors, 120),
            };
        }

    }
}
