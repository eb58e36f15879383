/*
 * Final wizard page, shown at full progress with a fixed completion message; the
 * launch-after-install checkbox and the launch button's visibility read and write the step
 * directly, and the step holds that state.
 */
using TelreRex.Analytics.SetupBootstrap.WizardSteps;

namespace TelreRex.Analytics.SetupBootstrap.ViewModels
{
    public class InstallFinishPageViewModel : InstallWizardPageViewModelBase<InstallFinishStep>
    {
        public InstallFinishPageViewModel(InstallFinishStep step) : base(step)
        {
            Header = "Установка";
            ButtonNextContent = "Готово";
            StepProgress = 100;
        }

        public string Message => "Установка завершена.";

        public bool IsLaunchAppAfter
        {
            get => _step.ShowAppAfterInstall;
            set { _step.ShowAppAfterInstall = value; }
        }

        public bool IsVisibleLaunchButton => _step.IsShowLaunchAfterButton;
    }
}
