/*
 * Generic base class for wizard page view models; it keeps the typed wizard step in a protected
 * field that subclasses read and update.
 */
using TelreRex.Analytics.SetupBootstrap.Controls;
using TelreRex.Analytics.SetupBootstrap.WizardSteps;

namespace TelreRex.Analytics.SetupBootstrap.ViewModels
{
    public abstract class InstallWizardPageViewModelBase<T>
        : PageViewModelBase
        where T : IStep
    {
        protected T _step;

        public InstallWizardPageViewModelBase(T step)
        {
            _step = step;
        }
    }
}
