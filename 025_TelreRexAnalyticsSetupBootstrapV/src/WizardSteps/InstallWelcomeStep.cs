using TelreRex.Analytics.SetupBootstrap.Models;

namespace TelreRex.Analytics.SetupBootstrap.WizardSteps
{
    /// <summary>
    /// The licence agreement of a new install: the wizard goes on once it is accepted.
    /// </summary>
    public class InstallWelcomeStep : IStep
    {
        public InstallWelcomeStep(BootstrapperApplicationModel bootstrapperApplicationModel)
        {
            BootstrapperApplicationModel = bootstrapperApplicationModel;
        }

        public BootstrapperApplicationModel BootstrapperApplicationModel { get; }

        public bool LicenceAgreed { get; set; }

        public bool CanGoNext => LicenceAgreed;
    }
}
