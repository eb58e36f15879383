using TelreRex.Analytics.SetupBootstrap.Models;
using WixToolset.Mba.Core;

namespace TelreRex.Analytics.SetupBootstrap.WizardSteps
{
    /// <summary>
    /// The action failed: what was asked, the engine's error and its log.
    /// </summary>
    public class InstallErrorStep : IStep
    {
        private readonly BootstrapperApplicationModel _bootstrapperApplicationModel;

        public InstallErrorStep(BootstrapperApplicationModel bootstrapperApplicationModel, LaunchAction launchAction, ErrorInfo lastError)
        {
            _bootstrapperApplicationModel = bootstrapperApplicationModel;
            LaunchAction = launchAction;
            LastError = lastError;
        }

        public LaunchAction LaunchAction { get; }

        public ErrorInfo LastError { get; }

        public bool CanGoNext => true;

        /// <summary>
        /// The engine keeps the path of its log in its WixBundleLog variable.
        /// </summary>
        public string GetLogFilePath()
        {
            return _bootstrapperApplicationModel.GetStringVariableEngine("WixBundleLog");
        }
    }
}
