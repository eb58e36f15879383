/*
 * Hard-hat source rules: frame size of at least 1920x1080 and a frame rate of at least 5 fps.
 */
namespace ConfigGUI.Model.Analytics.Validators
{
    public class HardhatVideoSourceValidator : VideoSourceSettingsValidator
    {
        public HardhatVideoSourceValidator(VideoSourceData videoSourceData) : base(videoSourceData)
        {
            // The lambdas return the constructor argument, the same object stored in
            // VideoSourceSettings.
            Checkers = new IChecker[]
            {
                new MinResolutionChecker(()=>videoSourceData,(1920,1080)),
                new MinFPSChecker(() => videoSourceData,5),
            };
        }
    }
}
