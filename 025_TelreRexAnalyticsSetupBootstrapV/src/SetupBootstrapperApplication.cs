using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;
using TelreRex.Analytics.SetupBootstrap.ActionPlans;
using TelreRex.Analytics.SetupBootstrap.BundlePackages;
using TelreRex.Analytics.SetupBootstrap.Controls;
using TelreRex.Analytics.SetupBootstrap.Models;
using TelreRex.Analytics.SetupBootstrap.ViewModels;
using TelreRex.Analytics.SetupBootstrap.Views;
using TelreRex.Analytics.SetupBootstrap.WizardSteps;
using WixToolset.Mba.Core;

namespace TelreRex.Analytics.SetupBootstrap
{
    /// <summary>
    /// The bootstrapper application that the installer engine starts. While the engine detects
    /// what is installed it shows the initializing page; then the licence agreement for a new
    /// install, or the choice to modify, repair or remove an existing one; then the overview of the
    /// packages, after which the engine plans and applies the action; then the finish page, or the
    /// error page when the engine failed. Run shows them in one window on its own dispatcher.
    /// </summary>
    public class SetupBootstrapperApplication : BootstrapperApplication, INotifyPropertyChanged
    {
        private readonly BootstrapperApplicationModel _model;
        private IStep _step;
        private IPlan _plan;
        private string _errorMessage;
        private int _status;
        private Dispatcher _dispatcher;
        private SetupWindow _window;
        private PageViewModelBase _currentPage;

        public SetupBootstrapperApplication(IEngine engine)
            : base(engine)
        {
            _model = new BootstrapperApplicationModel(engine);
            NextCommand = new RelayCommand(Next, () => _step?.CanGoNext == true);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PageViewModelBase CurrentPage
        {
            get => _currentPage;
            private set
            {
                _currentPage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentPage)));
            }
        }

        public RelayCommand NextCommand { get; }

        public override void Run()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            _window = new SetupWindow { DataContext = this };
            _window.Closed += (_, _) => _dispatcher.InvokeShutdown();
            Show(new InstallInitializingStep());
            _window.Show();
            Engine.Detect();
            Dispatcher.Run();
        }

        public override void OnDetectPackageComplete(string displayName, PackageState state)
        {
            _model.BundlePackages.Add(new BundlePackage(displayName, state));
        }

        public override void OnDetectComplete()
        {
            if (_model.BundlePackages.Any(package => package.State == PackageState.Present))
                Show(new InstallExistInstallStep());
            else
                Show(new InstallWelcomeStep(_model));
        }

        public override void OnPlanComplete(int status)
        {
            if (status < 0)
                ShowResult(status);
            else
                Engine.Apply(IntPtr.Zero);
        }

        public override void OnError(string errorMessage)
        {
            _errorMessage = errorMessage;
        }

        public override void OnApplyComplete(int status)
        {
            ShowResult(status);
        }

        private void Next()
        {
            switch (_step)
            {
                case InstallWelcomeStep:
                    ShowOverview(LaunchAction.Install);
                    break;
                case InstallExistInstallStep exist:
                    ShowOverview(exist.ActionType switch
                    {
                        ActionType.Repair => LaunchAction.Repair,
                        ActionType.Remove => LaunchAction.Uninstall,
                        _ => LaunchAction.Modify
                    });
                    break;
                case InstallOverviewStep overview:
                    overview.IsApplying = true;
                    NextCommand.NotifyCanExecuteChanged();
                    Engine.Plan(_plan.Action);
                    break;
                case InstallFinishStep finish:
                    if (finish.ShowAppAfterInstall)
                        Process.Start(new ProcessStartInfo(_model.GetStringVariableEngine("LAUNCHTARGET")) { UseShellExecute = true });
                    Engine.Quit(_status);
                    _window?.Close();
                    break;
                case InstallErrorStep:
                    Engine.Quit(_status);
                    _window?.Close();
                    break;
            }
        }

        private void ShowOverview(LaunchAction action)
        {
            _plan = new ActionPlan(action);
            Show(new InstallOverviewStep(_model, _plan));
        }

        private void ShowResult(int status)
        {
            _status = status;
            if (status >= 0)
                Show(new InstallFinishStep(_plan.Action != LaunchAction.Uninstall));
            else
                Show(new InstallErrorStep(_model, _plan.Action, new ErrorInfo(_errorMessage)));
        }

        private void Show(IStep step)
        {
            // The engine tells of its progress on a thread of its own; the pages live on the window's.
            if (_dispatcher != null && !_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(() => Show(step));
                return;
            }
            _step = step;
            CurrentPage = step switch
            {
                InstallWelcomeStep welcome => new InstallWelcomePageViewModel(welcome),
                InstallExistInstallStep exist => new InstallExistTypePageViewModel(exist),
                InstallOverviewStep overview => new InstallOverviewPageViewModel(overview),
                InstallFinishStep finish => new InstallFinishPageViewModel(finish),
                InstallErrorStep error => new InstallErrorPageViewModel(error),
                _ => new InstallInitializingPageViewModel((InstallInitializingStep)step)
            };
            CurrentPage.ButtonStateChanged += (_, _) => NextCommand.NotifyCanExecuteChanged();
            NextCommand.NotifyCanExecuteChanged();
        }
    }
}
