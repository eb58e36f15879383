namespace TelreRex.Analytics.SetupBootstrap.WizardSteps
{
    /// <summary>
    /// The action succeeded; after an install, modify or repair the app may be launched.
    /// </summary>
    public class InstallFinishStep : IStep
    {
        public InstallFinishStep(bool isShowLaunchAfterButton)
        {
            IsShowLaunchAfterButton = isShowLaunchAfterButton;
        }

        public bool IsShowLaunchAfterButton { get; }

        public bool ShowAppAfterInstall { get; set; }

        public bool CanGoNext => true;
    }
}
