/*
 * Error page of the install wizard: it builds a failure message from the step's launch action,
 * shows the step's last error text, and opens the step's log file through explorer on command.
 * Reading ErrorText also raises change notifications for ShowErrorDetail and the button state, so
 * the detail panel and buttons refresh each time the view fetches the text.
 */
using CommunityToolkit.Mvvm.Input;
using TelreRex.Analytics.SetupBootstrap.WizardSteps;
using System.Diagnostics;
using System.Windows.Input;
using WixToolset.Mba.Core;

namespace TelreRex.Analytics.SetupBootstrap.ViewModels
{
    public class InstallErrorPageViewModel : InstallWizardPageViewModelBase<InstallErrorStep>
    {
        public InstallErrorPageViewModel(InstallErrorStep step)
            : base(step)
        {
            Header = "Ошибка";
            ButtonNextContent = "Готово";
            // Any launch action not listed, such as Install, falls to the generic install-failed
            // text, and both uninstall variants share one message.
            Message = step.LaunchAction switch
            {
                LaunchAction.UnsafeUninstall => "Удаление не удалось",
                LaunchAction.Uninstall => "Удаление не удалось",
                LaunchAction.Modify => "Изменение не удалось",
                LaunchAction.Repair => "Восстановление не удалось",
                _ => "Установка не удалось"
            };
            Message += " из-за непредвиденной ошибки";
            StepProgress = 100;
            OpenLogCommand = new RelayCommand(OpenLogFileExecute);
        }

        public ICommand OpenLogCommand { get; set; }

        public string Message { get; }

        public string? ErrorText 
        {
            get
            {
                OnPropertyChanged(nameof(ShowErrorDetail));
                RaiseButtonStateChanged();
                return _step.LastError.ErrorMessage;
            } 
        }

        public bool ShowErrorDetail => !string.IsNullOrEmpty(_step.LastError.ErrorMessage);

        private void OpenLogFileExecute()
        {
            var logPath = _step.GetLogFilePath();

            using Process process = new();
            process.StartInfo.FileName = "explorer";
            // The path is quoted so that a log path containing spaces reaches explorer as one
            // argument.
            process.StartInfo.Arguments = $"\"{logPath}\"";
            process.Start();
        }
    }
}
