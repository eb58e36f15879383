/*
 * License agreement page: it loads an RTF license from this assembly's embedded resources, using a
 * file name taken from the engine string variable LICENSEFILE. The user's acceptance is stored on
 * the step, and each change raises a button state update so navigation follows the checkbox.
 */
using TelreRex.Analytics.SetupBootstrap.Controls;
using TelreRex.Analytics.SetupBootstrap.WizardSteps;
using System.Reflection;

namespace TelreRex.Analytics.SetupBootstrap.ViewModels
{
    public class InstallWelcomePageViewModel
        : InstallWizardPageViewModelBase<InstallWelcomeStep>
    {
        public InstallWelcomePageViewModel(InstallWelcomeStep step)
            : base(step)
        {
            Header = "Лицензионное соглашение";
            StepProgress = 0;

            var assembly = GetType().Assembly;

            var licensePath = _step.BootstrapperApplicationModel.GetStringVariableEngine("LICENSEFILE");
            // The resource name is the assembly name, then Resources, then the variable's value;
            // if no resource matches, the stream is null.
            var stream = assembly.GetManifestResourceStream($"{assembly.GetName().Name}.Resources.{licensePath}");

            Document = new RtfDocument(stream);
        }

        public string LicenceAgreedDescription => "Я принимаю условия лицензионного соглашения";

        public bool LicenceAgreed
        {
            get => _step.LicenceAgreed;
            set
            {
                if (value != LicenceAgreed)
                {
                    _step.LicenceAgreed = value;
                    OnPropertyChanged(nameof(LicenceAgreed));
                    RaiseButtonStateChanged();
                }
            }
        }

        public RtfDocument? Document { get; }
    }
}
