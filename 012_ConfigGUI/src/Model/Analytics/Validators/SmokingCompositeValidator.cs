/*
 * Composite validator for the smoking detector; the base constructor builds its validators,
 * display name and module type.
 */
using TelreRex.Analytics.SDK;
using AnalyticsSettings = ConfigGUI.Model.Data.AnalyticsSettings;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class SmokingCompositeValidator : BaseCompositeAnalyticsValidator
    {
        public SmokingCompositeValidator(SmokingControlDetectorSettings detectorSettings,
            AnalyticsSettings sceneSettings, VideoSourceData videoSourceSettings)
            : base(detectorSettings, sceneSettings, videoSourceSettings)
        { }
    }
}
