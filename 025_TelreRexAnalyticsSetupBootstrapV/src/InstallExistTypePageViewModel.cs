/*
 * Page shown when an installation already exists; the user picks an action type, which starts from
 * the step's value and is written back to the step.
 */
using TelreRex.Analytics.SetupBootstrap.WizardSteps;

namespace TelreRex.Analytics.SetupBootstrap.ViewModels
{
    public class InstallExistTypePageViewModel : InstallWizardPageViewModelBase<InstallExistInstallStep>
    {
        private ActionType _actionType;

        public InstallExistTypePageViewModel(InstallExistInstallStep step)
            : base(step)
        {
            _actionType = step.ActionType;
            Header = "Установка уже существует";
        }

        public ActionType ActionType
        {
            get => _actionType;
            set
            {
                // The step is updated even when the value is unchanged, while SetProperty only
                // notifies on a real change.
                _step.ActionType = value;
                SetProperty(ref _actionType, value, nameof(ActionType));
            }
        }
    }
}
