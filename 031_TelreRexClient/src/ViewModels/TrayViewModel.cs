/*
 * The view model behind the tray icon turns tray menu actions, hot keys and screen toggles into
 * calls on the window manager, the process manager and the command manager. The window manager and
 * display service are held as Catel model properties, so IsReloginOpened follows the window
 * manager's value, while Screens reads the display service directly. The constructor builds the
 * commands and subscribes to hot-key, window size and location, and shutdown-tag events, and
 * CloseAsync removes each of those subscriptions. Relogin takes two steps: OnReloginCommand raises
 * IsReloginNow, then ExecuteRelogin or ReloginCancel finishes it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Models.Security;
using TelreRex.Utils;

namespace TelreRex.Client.ViewModels
{
    public class TrayViewModel : ViewModelBase
    {
        /// <summary>
        /// Marked as a Catel model so that IsReloginOpened can be mapped from it, with
        /// IEditableObject support turned off.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        private IWindowManager WindowManager
        {
            get { return GetValue<IWindowManager>(WindowManagerProperty); }
            set { SetValue(WindowManagerProperty, value); }
        }

        public static readonly PropertyData WindowManagerProperty = RegisterProperty<TrayViewModel, IWindowManager>(x => x.WindowManager);

        [Model(SupportIEditableObject = false)]
        private IDisplayService DisplayService
        {
            get { return GetValue<IDisplayService>(DisplayServiceProperty); }
            set { SetValue(DisplayServiceProperty, value); }
        }

        public static readonly PropertyData DisplayServiceProperty = RegisterProperty<TrayViewModel, IDisplayService>(x => x.DisplayService);

        /// <summary>
        /// Has no setter here; Catel's view-model-to-model mapping fills it from the window
        /// manager's property of the same name.
        /// </summary>
        [ViewModelToModel(nameof(WindowManager))]
        public bool IsReloginOpened
        {
            get { return GetValue<bool>(IsReloginOpenedProperty); }
        }

        public static readonly PropertyData IsReloginOpenedProperty = RegisterProperty<TrayViewModel, bool>(x => x.IsReloginOpened);

        /// <summary>
        /// OnRelogin sets this to true and ReloginCancel sets it to false. ExecuteRelogin leaves it
        /// unchanged and only closes the tray.
        /// </summary>
        public bool IsReloginNow
        {
            get { return GetValue<bool>(IsReloginNowProperty); }
            set { SetValue(IsReloginNowProperty, value); }
        }

        public static readonly PropertyData IsReloginNowProperty = RegisterProperty<TrayViewModel, bool>(x => x.IsReloginNow);

        public bool IsTrayOpen
        {
            get { return GetValue<bool>(IsTrayOpenProperty); }
            set { SetValue(IsTrayOpenProperty, value); }
        }

        public static readonly PropertyData IsTrayOpenProperty = RegisterProperty<TrayViewModel, bool>(x => x.IsTrayOpen);

        /// <summary>
        /// Read from the display service on every access, and no change notification is raised for
        /// it here.
        /// </summary>
        public IReadOnlyList<ScreenRectangle> Screens => DisplayService.Screens;

        public Command ShowSurveillanceWindowCommand { get; }

        public Command HideAllSurveillanceWindowsCommand { get; }

        public Command ExitApplicationCommand { get; }

        public Command IconDoubleClickCommand { get; }

        public Command OpenSettingsCommand { get; }

        public Command<ScreenRectangle> ScreenToggledCommand { get; }

        public Command AboutApplicationOpenCommand { get; }

        public Command SaveMonitorSessionCommand { get; }

        public Command OnReloginCommand { get; }
        
        public Command ReloginCancel { get; }

        public Command ExecuteRelogin { get; }

        private ICommandManager CommandManager { get; }

        private IProcessManagerService ProcessManagerService { get; }

        private IHotKeysCommandsProvider HotKeysCommandsProvider { get; }

        public TrayViewModel(IWindowManager windowManager, 
            IDisplayService displayService, 
            IProcessManagerService processManagerService,
            ICommandManager commandManager,
            IHotKeysCommandsProvider hotKeysCommandsProvider)
        {
            // Validation is suspended while the model properties and commands are assigned, so it
            // does not run against a half-built object.
            using (SuspendValidations())
            {
                CommandManager = commandManager ?? throw new ArgumentNullException(nameof(commandManager));
                ProcessManagerService = processManagerService ?? throw new ArgumentNullException(nameof(processManagerService));
                WindowManager = windowManager ?? throw new ArgumentNullException(nameof(windowManager));
                DisplayService = displayService ?? throw new ArgumentNullException(nameof(displayService));
                HotKeysCommandsProvider = hotKeysCommandsProvider ?? throw new ArgumentNullException(nameof(hotKeysCommandsProvider));

                IconDoubleClickCommand = new Command(WindowManager.ShowAnything);

                ShowSurveillanceWindowCommand = new Command(WindowManager.ShowAllSurveillanceWindows);

                // Hide-all and exit share the shutdown tag, and
                // ShutdownCommandTagOnCanExecuteChanged makes both re-query their state whenever
                // that tag changes.
                HideAllSurveillanceWindowsCommand = new Command(WindowManager.HideAllSurveillanceWindows, tag: SecurityCommandsTags.ShutdownCommandTag);

                ExitApplicationCommand = new Command(WindowManager.ExitApplication, tag: SecurityCommandsTags.ShutdownCommandTag);

                // The tag is reached through the type name, so it outlives this view model; this
                // handler must be removed in CloseAsync or the view model stays reachable from it.
                SecurityCommandsTags.ShutdownCommandTag.CanExecuteChanged += ShutdownCommandTagOnCanExecuteChanged;

                ScreenToggledCommand = new Command<ScreenRectangle>(OnScreenToggled);

                OpenSettingsCommand = new Command(ExecuteOpenSettingsCommand);

                AboutApplicationOpenCommand = new Command(WindowManager.ShowAboutWindow);

                // Saving is allowed only when the window manager's check permits it. The check is
                // run again after any window move or resize and after each screen toggle.
                SaveMonitorSessionCommand = new Command(WindowManager.SaveMonitorSession, WindowManager.CanSaveMonitorSession);

                OnReloginCommand = new Command(OnRelogin);

                ReloginCancel = new Command(ReloginCancelMethod);

                ExecuteRelogin = new Command(ExecuteReloginCommand);

                // Every subscription made here has a matching removal in CloseAsync, and any new
                // one needs the same.
                HotKeysCommandsProvider.HotKeyPressed += OnHotKeyPressed;
                WindowManager.WindowSizeChanged += OnWindowChanged;
                WindowManager.WindowLocationChanged += OnWindowChanged;
            }
        }

        /// <summary>
        /// Compares the command name against three known hot keys; any other name is ignored.
        /// </summary>
        private void OnHotKeyPressed(object sender, HotKeyEventArgs e)
        {
            if (e.CommandName == Models.HotKeys.NextScreen)
            {
                WindowManager.ActivateNextWindow();
            }
            else if (e.CommandName == Models.HotKeys.PreviousScreen)
            {
                WindowManager.ActivatePreviousWindow();
            }
            else if (e.CommandName == Models.HotKeys.ShowAboutWindow)
            {
                WindowManager.ShowAboutWindow();
            }
        }

        /// <summary>
        /// Relogin is started by command name through the command manager, then the tray is closed.
        /// </summary>
        private void ExecuteReloginCommand()
        {
            CommandManager.ExecuteCommand("DirectRelogin");
            IsTrayOpen = false;
        }

        private void ReloginCancelMethod()
        {
            IsReloginNow = false;
        }

        private void OnRelogin()
        {
            IsReloginNow = true;
        }

        /// <summary>
        /// Handles both the size and location events, because either can change whether the session
        /// can be saved.
        /// </summary>
        private void OnWindowChanged(object sender, EventArgs e)
        {
            SaveMonitorSessionCommand.RaiseCanExecuteChanged();
        }

        private void ShutdownCommandTagOnCanExecuteChanged(object sender, EventArgs eventArgs)
        {
            HideAllSurveillanceWindowsCommand.RaiseCanExecuteChanged();
            ExitApplicationCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Unsubscribes before the base close, so no handler fires on a closed view model.
        /// </summary>
        protected override Task CloseAsync()
        {
            HotKeysCommandsProvider.HotKeyPressed -= OnHotKeyPressed;
            WindowManager.WindowSizeChanged -= OnWindowChanged;
            WindowManager.WindowLocationChanged -= OnWindowChanged;
            SecurityCommandsTags.ShutdownCommandTag.CanExecuteChanged -= ShutdownCommandTagOnCanExecuteChanged;
            return base.CloseAsync();
        }

        /// <summary>
        /// IsChecked already holds the new state: true opens a surveillance window on display ID,
        /// and false closes the window on that display.
        /// </summary>
        private void OnScreenToggled(ScreenRectangle rect)
        {
            if (rect.IsChecked)
            {
                WindowManager.CreateSurveillanceWindowOnDisplay(rect.ID);
            }
            else
            {
                WindowManager.CloseSurveillanceWindowOnDisplay(rect.ID);
            }

            // Opening or closing a window changes what can be saved, so the save command
            // re-queries its state.
            SaveMonitorSessionCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// If the settings process is already running it is brought to the front, so a second copy
        /// is not launched.
        /// </summary>
        private void ExecuteOpenSettingsCommand()
        {
            var process = ProcessManagerService.ClientSettingsProcess;
            if (process.IsRunning)
            {
                ProcessManagerService.FocusProcess(process);
                return;
            }

            // Otherwise the settings process is started with elevated rights, with null passed as
            // the second argument.
            ProcessManagerService.RunProcessAsAdmin(process, null);
        }
    }
}
