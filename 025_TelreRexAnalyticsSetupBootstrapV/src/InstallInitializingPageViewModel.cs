/*
 * Initialization page of the wizard, with only a fixed welcome header and a fixed message; the
 * step is passed to the base class but not used here.
 */
using TelreRex.Analytics.SetupBootstrap.WizardSteps;

namespace TelreRex.Analytics.SetupBootstrap.ViewModels
{
    public class InstallInitializingPageViewModel : InstallWizardPageViewModelBase<InstallInitializingStep>
    {
        public InstallInitializingPageViewModel(InstallInitializingStep step) : base(step)
        {
            Header = "Добро пожаловать в мастер установки";
        }

        public string Message => "Инициализация";
    }
}
