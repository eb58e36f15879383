namespace TelreRex.Analytics.SetupBootstrap.WizardSteps
{
    /// <summary>
    /// The engine is detecting what is installed; the wizard goes on by itself when it is done.
    /// </summary>
    public class InstallInitializingStep : IStep
    {
        public bool CanGoNext => false;
    }
}
