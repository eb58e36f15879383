using TelreRex.Analytics.SetupBootstrap.ActionPlans;
using TelreRex.Analytics.SetupBootstrap.Models;

namespace TelreRex.Analytics.SetupBootstrap.WizardSteps
{
    /// <summary>
    /// The packages and what the plan will do to each, before the engine applies it.
    /// </summary>
    public class InstallOverviewStep : IStep
    {
        public InstallOverviewStep(BootstrapperApplicationModel bootstrapperApplicationModel, IPlan actionPlan)
        {
            BootstrapperApplicationModel = bootstrapperApplicationModel;
            ActionPlan = actionPlan;
        }

        public BootstrapperApplicationModel BootstrapperApplicationModel { get; }

        public IPlan ActionPlan { get; }

        /// <summary>
        /// Set once the engine is asked to apply the plan, so that it is asked only once.
        /// </summary>
        public bool IsApplying { get; set; }

        public bool CanGoNext => !IsApplying;
    }
}
