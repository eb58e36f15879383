/*
 * Smoking source rules: frame size of at least 1920x1080 and a frame rate of at least 5 fps.
 */
namespace ConfigGUI.Model.Analytics.Validators
{
    public class SmokingVideoSourceValidator : VideoSourceSettingsValidator
    {
        public SmokingVideoSourceValidator(VideoSourceData videoSourceData) : base(videoSourceData)
        {
            Checkers = new IChecker[]
            {
                new MinResolutionChecker(()=>videoSourceData,(1920,1080)),
                new MinFPSChecker(() => videoSourceData,5),
            };
        }
    }
}
