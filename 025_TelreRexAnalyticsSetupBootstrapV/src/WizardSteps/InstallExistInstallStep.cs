namespace TelreRex.Analytics.SetupBootstrap.WizardSteps
{
    /// <summary>
    /// The bundle is installed already: modify, repair or remove it.
    /// </summary>
    public class InstallExistInstallStep : IStep
    {
        public ActionType ActionType { get; set; }

        public bool CanGoNext => true;
    }
}
