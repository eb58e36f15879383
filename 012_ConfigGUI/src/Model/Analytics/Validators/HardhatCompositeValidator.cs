/*
 * Composite validator for the hard-hat detector; it passes its typed settings to the base
 * constructor, which builds the validators and the display name.
 */
using TelreRex.Analytics.SDK;
using AnalyticsSettings = ConfigGUI.Model.Data.AnalyticsSettings;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class HardhatCompositeValidator : BaseCompositeAnalyticsValidator
    {
        public HardhatCompositeValidator(HardhatControlDetectorSettings detectorSettings,
            AnalyticsSettings sceneSettings, VideoSourceData videoSourceSettings)
            : base(detectorSettings, sceneSettings, videoSourceSettings)
        { }

    }
}
