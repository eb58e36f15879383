/*
 * Manages the application's top-level windows: one surveillance window per display, a login
 * window, about and system-info windows, and external video windows. Per-display settings are
 * loaded from user settings storage into the shared _settings object, which is used to place each
 * surveillance window; handlers then write size, position, state and fullscreen changes back into
 * that object. The settings reach storage only inside SaveMonitorSession, which briefly opens the
 * _canSave gate. LoadWindows must run before anything that reads _settings, because it stays null
 * until then. The _isExiting flag tells the Closed handler whether a close should be remembered or
 * is part of shutdown or hiding. Display check marks are kept in step through
 * DisplayService.DisplaySetCheck.
 */
using Catel;
using Catel.IoC;
using Catel.MVVM;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.Client.Views;
using TelreRex.Client.Views.Settings;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Display = TelreRex.UICommon.Display.Screen;


namespace TelreRex.Client.Services {
    /// <summary>
    /// IsReloginOpened raises change notification through the NotifyObject SetProperty call, and
    /// the four public events at the end of the class report surveillance window activity.
    /// </summary>
    public class WindowManager : NotifyObject, IWindowManager {
        /// <summary>
        /// Key under which the WindowSettingsSection is both read and written; LoadSettings and
        /// SaveSettings must agree on it.
        /// </summary>
        private const string SectionName = "WindowSettings";

        /// <summary>
        /// Restore size for the primary display's window on a first run with no stored settings;
        /// that entry is stored with State Maximized, so these only show once the window is
        /// restored.
        /// </summary>
        public const int DefaultMinimizedWidth = 1280;
        public const int DefaultMinimizedHeight = 720;

        #region Private Fields

        /// <summary>
        /// Open surveillance windows keyed by display ID. Windows are added in
        /// CreateSurveillanceWindowOnDisplay and removed in the Closed handler. Get(window) returns
        /// the ID and Get(id) returns the window or null.
        /// </summary>
        private readonly WindowCollection<SurveillanceWindow> _surveillanceWindows = new WindowCollection<SurveillanceWindow>();

        /// <summary>
        /// True from ShowLoginWindow until HideLoginWindow; while true, ShowAnything only brings
        /// the login window forward.
        /// </summary>
        private bool _isReloginOpened;
        /// <summary>
        /// While true, closing a surveillance window keeps its IsOpen flag. Set by ExitApplication
        /// and by session logoff or shutdown, set for the duration of HideAllSurveillanceWindows,
        /// and cleared by CancelExit.
        /// </summary>
        private bool _isExiting;
        /// <summary>
        /// Set at the end of LoadWindows; CanSaveMonitorSession reports false before then.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Per-display settings shared by every handler and mutated in place; null until
        /// LoadWindows runs.
        /// </summary>
        private WindowSettingsSection _settings;
        /// <summary>
        /// Single value shared by all surveillance windows. StateChanged uses it to skip
        /// transitions into or out of Minimized.
        /// </summary>
        private WindowState? _previousWindowState;

        /// <summary>
        /// SaveSettings does nothing unless this is true, and it is only true inside
        /// SaveMonitorSession, so placement callbacks outside that call change memory but not
        /// storage.
        /// </summary>
        private bool _canSave = false;

        #endregion //Private Fields

        #region Instance Properties

        private ICommandManager CommandManager { get; }
        private IDisplayService DisplayService { get; }
        private IViewModelFactory ViewModelFactory { get; }
        private IAppEventsLog AppEventsLog { get; }
        /// <summary>
        /// Built in the constructor rather than by an initializer because its callbacks call
        /// instance members.
        /// </summary>
        private SingleWindowLogic<LoginWindow> LoginWindow { get; }

        private SingleWindowLogic<AboutWindow> AboutWindow { get; } = new();
        private SingleWindowLogic<SystemInfoWindow> SystemWindow { get; } = new();
        private SingleWindowLogic<ExternalVideoWindow> VideoWindow { get; } = new();
        private MultiWindowLogic<ExternalVideoWindow> MultiVideoWindows { get; } = new();

        /// <summary>
        /// Set by the Activated handler; GetLastUsedWindow falls back to the first open window
        /// while it is null.
        /// </summary>
        private SurveillanceWindow LastActiveSurveillanceWindow { get; set; }


        public bool IsReloginOpened {
            get => _isReloginOpened;
            private set => SetProperty(ref _isReloginOpened, value);
        }

        #endregion //Instance Properties

        #region Ctor
        public WindowManager(
            IDisplayService displayService,
            IViewModelFactory viewModelFactory,
            ICommandManager commandManager,
            IAppEventsLog appEventsLog) {


            DisplayService = displayService ?? throw new ArgumentNullException(nameof(displayService));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            CommandManager = commandManager ?? throw new ArgumentNullException(nameof(commandManager));
            AppEventsLog = appEventsLog ?? throw new ArgumentNullException(nameof(appEventsLog));

            // The onFound callback restores an existing login window to Normal and brings it
            // forward; the onNotFound callback shuts the application down through ExitApplication.
            LoginWindow = new SingleWindowLogic<LoginWindow>(
                onFound: w => {
                    w.WindowState = WindowState.Normal;
                    WindowHelper.BringToForeground(w);
                },
                onNotFound: w => ExitApplication()
            );

            // Both handlers read state that LoadWindows or later calls set up, so each must cope
            // with running before that; OnDisplaySettingsChanging checks _settings for null.
            DisplayService.DisplaySettingsChanging += OnDisplaySettingsChanging;
            Application.Current.SessionEnding += OnSessionEnding;
        }


        /// <summary>
        /// Only logoff and shutdown count as exiting, so windows closed by the session ending keep
        /// IsOpen and reopen in the next session.
        /// </summary>
        private void OnSessionEnding(object sender, SessionEndingCancelEventArgs e) {
            if (e.ReasonSessionEnding == ReasonSessionEnding.Logoff
            || e.ReasonSessionEnding == ReasonSessionEnding.Shutdown) {
                _isExiting = true;
            }
        }

        /// <summary>
        /// Before the display configuration changes, re-applies each display's check mark from its
        /// stored IsOpen flag.
        /// </summary>
        private void OnDisplaySettingsChanging(object sender, EventArgs e) {
            if (_settings == null) {
                return;
            }

            foreach (var item in _settings.CurrentSettings) {
                DisplayService.DisplaySetCheck(item.Key, item.Value.IsOpen);
            }
        }

        /// <summary>
        /// For example, id "2" gives "Workspace 2"; the name depends only on the display ID, so a
        /// display always reuses the same workspace.
        /// </summary>
        private static string GetWorkspaceName(string id) {
            return $"Workspace {id}";
        }

        #endregion //Ctor

        #region Windows Logic

        /// <summary>
        /// Priority order: a pending relogin wins; with no surveillance windows, the saved ones are
        /// opened, falling back to the primary display; otherwise every open window is brought
        /// forward. Needs _settings to be loaded.
        /// </summary>
        public void ShowAnything() {
            if (IsReloginOpened) {
                LoginWindow.BringToForeground();
            } else {
                if (_surveillanceWindows.Count < 1) {
                    ShowDefaultScreens();
                    // Still empty when no setting is marked open or every creation failed, so the
                    // primary display gets a window.
                    if (_surveillanceWindows.Count < 1) {
                        var display = DisplayService.GetPrimaryDisplay();
                        if (display != null)
                            CreateWindowIfCan(display.ID);
                    }
                } else {
                    foreach (var window in _surveillanceWindows) {
                        WindowHelper.BringToForeground(window);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a window for every display whose setting has IsOpen; CreateWindowIfCan updates
        /// that display's check mark with the result.
        /// </summary>
        private void ShowDefaultScreens() {
            var settings = _settings.CurrentSettings.Where(settings => settings.Value.IsOpen);
            foreach (var setting in settings) {
                CreateWindowIfCan(setting.Key);
            }
        }

        /// <summary>
        /// Resolves the workspace service through the Catel resolver on each call and creates a
        /// view model bound to the workspace found or created under that name.
        /// </summary>
        private SurveillanceViewModel CreateSurveillanceViewModel(string workspaceName) {
            Workspace workspace = this.GetDependencyResolver().Resolve<IWorkspaceService>().FindOrCreateWorkspace(workspaceName);
            return ViewModelFactory.CreateViewModel<SurveillanceViewModel>(workspace);
        }

        /// <summary>
        /// The flag is set before the window opens, so a ShowAnything call made meanwhile goes to
        /// the login window.
        /// </summary>
        public void ShowLoginWindow() {
            IsReloginOpened = true;

            LoginWindow.OpenIfNoWindow(
                createWindow: () => WindowHelper.CreateWindow<LoginWindow>(CreateLoginViewModel())
            );
        }

        private LoginWindowViewModel CreateLoginViewModel() {
            return ViewModelFactory.CreateViewModel<LoginWindowViewModel>();
        }

        public void ShowAllSurveillanceWindows() {
            foreach (var window in _surveillanceWindows) {
                window.Show();
            }
        }

        /// <summary>
        /// _isExiting is set so the Closed handler keeps each window's IsOpen flag. The loop always
        /// closes index 0 because that handler removes the closed window from the collection. Any
        /// exception ends the loop, and finally resets the flag.
        /// </summary>
        public void HideAllSurveillanceWindows() {
            _isExiting = true;
            try {
                while (_surveillanceWindows.Count > 0) {
                    _surveillanceWindows[0].Close();
                }
            } catch (Exception) {
            } finally {
                _isExiting = false;
            }
        }

        /// <summary>
        /// The window is closed before the flag is cleared.
        /// </summary>
        public void HideLoginWindow() {
            LoginWindow.Close();
            IsReloginOpened = false;
        }

        /// <summary>
        /// The flag is set before the Shutdown command runs, so windows closed during shutdown keep
        /// IsOpen in settings.
        /// </summary>
        public void ExitApplication() {
            _isExiting = true;
            CommandManager.ExecuteCommand("Shutdown");
        }

        /// <summary>
        /// Clears the exiting flag, after which closing a window marks it closed in settings again.
        /// </summary>
        public void CancelExit() {
            _isExiting = false;
        }

        /// <summary>
        /// The display's check mark follows the result: false when the display is unknown or no
        /// placement could be loaded.
        /// </summary>
        private void CreateWindowIfCan(string displayID) {
            var isOpened = CreateSurveillanceWindowOnDisplay(displayID);
            DisplayService.DisplaySetCheck(displayID, isOpened);
        }

        #endregion //Windows Logic

        #region SurveillanceWindows
        #region Methods for Save and Load surveillance window positions

        /// <summary>
        /// Loads settings, seeds the primary display on a first run, opens saved windows, ensures
        /// something is visible unless the last session ended with none open, then saves at once
        /// and marks the manager loaded.
        /// </summary>
        public void LoadWindows() {
            _settings = LoadSettings();
            if (_settings.CurrentSettings.Count == 0) {
                // First throws if DisplayService reports no primary screen.
                var firstWindowName = DisplayService.Screens.First(s => s.Primary).ID;

                // The seeded position comes from Display.PrimaryScreen, a different source from
                // DisplayService.Screens used for the ID.
                var pos = Display.PrimaryScreen.WorkingArea;

                _settings.CurrentSettings.Add(firstWindowName,
                    new WindowSettings() {
                        Top = pos.Top,
                        Left = pos.Left,
                        Height = DefaultMinimizedHeight,
                        Width = DefaultMinimizedWidth,
                        State = WindowState.Maximized
                    });
            }
            ShowDefaultScreens();

            // OpenWithNoWindows is written by SaveMonitorSession when no window was open; in that
            // case startup keeps whatever ShowDefaultScreens opened.
            if (!_settings.OpenWithNoWindows) {
                ShowAnything();
            }
            // Persists immediately, so a seeded first-run entry and the updated open flags reach
            // storage.
            SaveMonitorSession();
            _isLoaded = true;
        }

        #endregion //Methods for Save and Load surveillance window positions

        #region Save Surveillance windows state

        /// <summary>
        /// Detaches every handler attached at creation, including the dependency-property hook, so
        /// none of them runs for a closed window.
        /// </summary>
        private void SurveillanceWindow_Closed(object sender, EventArgs e) {
            var surveillanceWindow = (SurveillanceWindow)sender;
            surveillanceWindow.Closed -= SurveillanceWindow_Closed;
            surveillanceWindow.Activated -= SurveillanceWindow_Activated;
            surveillanceWindow.SizeChanged -= SurveillanceWindow_SizeChanged;
            surveillanceWindow.LocationChanged -= SurveillanceWindow_LocationChanged;
            surveillanceWindow.StateChanged -= SurveillanceWindow_StateChanged;

            // The ID is read before RemoveWindow at the end, because the lookup needs the window
            // still in the collection.
            var id = _surveillanceWindows.Get(surveillanceWindow);
            WindowSettings settings = _settings.FindOrCreateSettingsFor(id);

            DependencyPropertyDescriptor.FromProperty(SurveillanceWindow.UseNoneWindowStyleProperty, typeof(SurveillanceWindow))
                .RemoveValueChanged(surveillanceWindow, SurveillanceWindow_UseNonWindowStylePropertyChanged);

            // Only a close outside exiting or hiding marks the display closed and unchecks it.
            if (!_isExiting) {
                settings.IsOpen = false;
                DisplayService.DisplaySetCheck(id, false);
            }

            _surveillanceWindows.RemoveWindow(surveillanceWindow);
        }

        #endregion //Save surveillance windows state

        #region Locate windows logic

        /// <summary>
        /// An unknown display ID returns false without creating a window.
        /// </summary>
        public bool CreateSurveillanceWindowOnDisplay(string displayID) {
            var screenRectangle = DisplayService.GetDisplay(displayID);
            if (screenRectangle == null) {
                return false;
            }
            return CreateSurveillanceWindowOnDisplay(screenRectangle);
        }

        /// <summary>
        /// The placement is loaded first, then the window is created, shown, registered and sized
        /// from settings. Handlers are attached last, after size, position and state have been
        /// applied.
        /// </summary>
        private bool CreateSurveillanceWindowOnDisplay(ScreenRectangle screenRectangle) {
            var key = screenRectangle.ID;

            var customSettings = GetWindowsPlacementSettings(screenRectangle);
            // A null Placement is logged as a display-log error, with diagnostics built from the
            // current displays and settings, and no window is created.
            if (customSettings.Placement == null) {
                string message = new WindowManagerDiagnostics(DisplayService, _settings).GetLogMessage(key);
                AppEventsLog.Error(Markers.DisplayLog, message);
                return false;
            }

            var workspaceName = GetWorkspaceName(key);
            var viewModel = CreateSurveillanceViewModel(workspaceName);
            var surveillanceWindow = WindowHelper.CreateWindow<SurveillanceWindow>(viewModel);

            // small thing to check whether use none style has changed.
            DependencyPropertyDescriptor.FromProperty(SurveillanceWindow.UseNoneWindowStyleProperty, typeof(SurveillanceWindow))
                .AddValueChanged(surveillanceWindow, SurveillanceWindow_UseNonWindowStylePropertyChanged);

            surveillanceWindow.Show();// need here for correct restore sizes

            // Passing the rectangle lets a missing entry be created for this display.
            var settings = _settings.FindOrCreateSettingsFor(key, screenRectangle);
            settings.IsOpen = true;

            // Must be registered before any handler fires, since every handler looks up the
            // display ID by window.
            _surveillanceWindows.AddWindow(surveillanceWindow, key);

            surveillanceWindow.Height = settings.Height;
            surveillanceWindow.Width = settings.Width;
            surveillanceWindow.Top = settings.Top;
            surveillanceWindow.Left = settings.Left;
            surveillanceWindow.IgnoreTaskbarOnMaximize = false;

            // Seeds the shared previous state, so the first StateChanged compares against this
            // window's starting state.
            _previousWindowState = settings.State;

            viewModel.IsFullscreen = settings.IsFullscreen;
            surveillanceWindow.WindowState = settings.State;
            surveillanceWindow.WindowPlacementSettings = customSettings;

            surveillanceWindow.Closed += SurveillanceWindow_Closed;
            surveillanceWindow.Activated += SurveillanceWindow_Activated;
            surveillanceWindow.SizeChanged += SurveillanceWindow_SizeChanged;
            surveillanceWindow.LocationChanged += SurveillanceWindow_LocationChanged;
            surveillanceWindow.StateChanged += SurveillanceWindow_StateChanged;

            return true;
        }

        /// <summary>
        /// Settings are recorded when there is no previous state or both states are visible. For
        /// example, Normal to Maximized is recorded, but Maximized to Minimized and Minimized to
        /// Normal are not. The previous state is updated in every case.
        /// </summary>
        private void SurveillanceWindow_StateChanged(object sender, EventArgs e) {
            var surveillanceWindow = (SurveillanceWindow)sender;
            bool hasStateChanging = IsVisibleState(_previousWindowState) && IsVisibleState(surveillanceWindow.WindowState);

            if (!_previousWindowState.HasValue || hasStateChanging) {
                RaiseWindowChanges(surveillanceWindow);
            }

            _previousWindowState = surveillanceWindow.WindowState;
        }

        /// <summary>
        /// Null counts as visible, because null is not equal to Minimized.
        /// </summary>
        private static bool IsVisibleState(WindowState? state) {
            return state != WindowState.Minimized;
        }

        private void SurveillanceWindow_SizeChanged(object sender, SizeChangedEventArgs e) {
            var surveillanceWindow = (SurveillanceWindow)sender;
            if (e.HeightChanged || e.WidthChanged) {
                RaiseWindowChanges(surveillanceWindow);
            }
        }

        /// <summary>
        /// Copies geometry and state into the display's settings, but raises WindowSizeChanged only
        /// for the active window.
        /// </summary>
        private void RaiseWindowChanges(SurveillanceWindow surveillanceWindow) {
            var id = _surveillanceWindows.Get(surveillanceWindow);
            WindowSettings settings = _settings.FindOrCreateSettingsFor(id);

            settings.Width = surveillanceWindow.Width;
            settings.Height = surveillanceWindow.Height;
            settings.Top = surveillanceWindow.Top;
            settings.Left = surveillanceWindow.Left;
            settings.State = surveillanceWindow.WindowState;

            if (surveillanceWindow.IsActive) {
                WindowSizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unlike RaiseWindowChanges, this leaves State untouched and raises its event whether or
        /// not the window is active.
        /// </summary>
        private void SurveillanceWindow_LocationChanged(object sender, EventArgs e) {
            var surveillanceWindow = (SurveillanceWindow)sender;

            var id = _surveillanceWindows.Get(surveillanceWindow);
            WindowSettings settings = _settings.FindOrCreateSettingsFor(id);
            settings.Top = surveillanceWindow.Top;
            settings.Left = surveillanceWindow.Left;
            settings.Width = surveillanceWindow.Width;
            settings.Height = surveillanceWindow.Height;

            WindowLocationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The event is raised for any sender; only a SurveillanceWindow sender is remembered as
        /// last active.
        /// </summary>
        private void SurveillanceWindow_Activated(object sender, EventArgs e) {
            WindowActivated?.Invoke(this, e);
            var surveillanceWindow = sender as SurveillanceWindow;
            if (surveillanceWindow != null) {
                LastActiveSurveillanceWindow = surveillanceWindow;
            }
        }

        /// <summary>
        /// Fullscreen here means UseNoneWindowStyle; the flag is stored in the display's settings
        /// before WindowFullScreenChanged is raised.
        /// </summary>
        private void SurveillanceWindow_UseNonWindowStylePropertyChanged(object sender, EventArgs e) {
            var surveillanceWindow = (SurveillanceWindow)sender;

            var id = _surveillanceWindows.Get(surveillanceWindow);
            WindowSettings settings = _settings.FindOrCreateSettingsFor(id);
            if (settings != null) {
                settings.IsFullscreen = IsFullscreenWindow(surveillanceWindow);
                WindowFullScreenChanged?.Invoke(this, e);
            }
        }

        private static bool IsFullscreenWindow(SurveillanceWindow window) {
            return window.UseNoneWindowStyle;
        }

        #endregion //Locate windows logic
        #endregion //SurveillanceWindows

        #region Surveillance windows settings


        /// <summary>
        /// loadSettings returns null once the screen is no longer in DisplayService.Screens.
        /// Otherwise it uses the stored entry, or a maximized placement covering the whole screen
        /// when the entry is missing or off-screen. saveSettings stores the rectangle and either
        /// Maximized or Normal, and then calls SaveSettings. Reload runs at once so Placement is
        /// ready for the caller.
        /// </summary>
        private CustomWindowSettings GetWindowsPlacementSettings(ScreenRectangle screenRectangle) {
            var settings = new CustomWindowSettings(
                loadSettings: () => {
                    if (!DisplayService.Screens.Contains(screenRectangle))
                        return null;

                    _settings.CurrentSettings.TryGetValue(screenRectangle.ID, out var settings);
                    if (settings == null || !DisplayService.IsOnScreen(settings.Rect)) {
                        // restore to default settings
                        settings = new WindowSettings() {
                            Top = screenRectangle.Top,
                            Left = screenRectangle.Left,
                            Height = screenRectangle.Height,
                            Width = screenRectangle.Width,
                            State = WindowState.Maximized
                        };
                    }

                    return new CustomWindowPlacement {
                        Position = settings.Rect,
                        IsMaximized = settings.State == WindowState.Maximized
                    };
                },
                saveSettings: newPlacementForWindow => {
                    var windowSettings = _settings.FindOrCreateSettingsFor(screenRectangle.ID);
                    windowSettings.Rect = newPlacementForWindow.Position;
                    windowSettings.State = newPlacementForWindow.IsMaximized ? WindowState.Maximized : WindowState.Normal;

                    SaveSettings();
                });
            settings.Reload();
            return settings;
        }

        /// <summary>
        /// Deserialize takes a factory that supplies an empty section; BuildCurrent is called
        /// before CurrentSettings is used.
        /// </summary>
        private WindowSettingsSection LoadSettings() {
            var storage = this.GetDependencyResolver().Resolve<IUserSettingsStorage>();
            var windowSettings = storage.Deserialize(SectionName, () => new WindowSettingsSection());
            windowSettings.BuildCurrent();
            return windowSettings;
        }

        /// <summary>
        /// ApplyCurrent runs before Serialize so the serialized section reflects CurrentSettings,
        /// and Save then writes the storage.
        /// </summary>
        private void SaveSettings() {
            if (!_canSave)
                return;

            IUserSettingsStorage storage = this.GetDependencyResolver().Resolve<IUserSettingsStorage>();
            _settings.ApplyCurrent();
            storage.Serialize(_settings, SectionName);

            storage.Save();
        }

        /// <summary>
        /// Opens the save gate, records whether any display is open, saves, and closes the gate
        /// even when saving throws.
        /// </summary>
        public void SaveMonitorSession() {
            _canSave = true;
            try {
                _settings.OpenWithNoWindows = !_settings.CurrentSettings.Values.Any(x => x.IsOpen);
                SaveSettings();
            } finally {
                _canSave = false;
            }
        }

        /// <summary>
        /// False before LoadWindows finishes, otherwise true only while the section reports
        /// changes.
        /// </summary>
        public bool CanSaveMonitorSession() {
            return _isLoaded && _settings.HaveChanges();
        }

        #endregion //Surveillance windows settings

        #region Other menu methods

        /// <summary>
        /// Cycles forward through non-minimized windows ordered by display ID. With three windows
        /// and the active one at index 2, next is 0. With none active, IndexOf returns -1 and next
        /// is 0. Fewer than two windows does nothing.
        /// </summary>
        public void ActivateNextWindow() {
            var list = _surveillanceWindows
                .Where(item => item.WindowState != WindowState.Minimized)
                .OrderBy(x => _surveillanceWindows.Get(x))
                .ToList();

            if (list.Count < 2)
                return;

            var current = list.SingleOrDefault(item => item.IsActive);
            var indexOf = list.IndexOf(current);
            var next = indexOf + 1 > list.Count - 1 ? 0 : indexOf + 1;

            var window = list[next];
            WindowHelper.BringToForeground(window);
            window.Animate();
        }

        /// <summary>
        /// With three windows and the active one at index 0, prev is 2; with none active, -1 minus
        /// 1 is negative, so the last window is chosen.
        /// </summary>
        public void ActivatePreviousWindow() {
            var list = _surveillanceWindows
                .Where(item => item.WindowState != WindowState.Minimized)
                .OrderBy(x => _surveillanceWindows.Get(x))
                .ToList();

            if (list.Count < 2)
                return;

            var current = list.SingleOrDefault(item => item.IsActive);
            var indexOf = list.IndexOf(current);
            var prev = indexOf - 1 < 0 ? list.Count - 1 : indexOf - 1;

            var window = list[prev];
            WindowHelper.BringToForeground(window);
            window.Animate();
        }

        public void BringToForegroundAllWindows() {
            foreach (var window in _surveillanceWindows) {
                WindowHelper.BringToForeground(window);
            }
        }

        /// <summary>
        /// An unknown display ID does nothing; a close goes through the Closed handler, which marks
        /// the display closed unless exiting.
        /// </summary>
        public void CloseSurveillanceWindowOnDisplay(string displayID) {
            _surveillanceWindows.Get(displayID)?.Close();
        }

        public void ShowAboutWindow() {
            AboutWindow.OpenIfNoWindow();
        }

        public void HideAboutWindow() {
            AboutWindow.Close();
        }

        public void ShowSystemWindow() {
            SystemWindow.OpenIfNoWindow();
        }
        #endregion //Other menu methods

        #region GetViewModel

        /// <summary>
        /// Active falls back to the first window; focused needs an active, non-minimized window;
        /// last used falls back to the first window.
        /// </summary>
        public IViewModel GetActiveViewModel() => GetActiveWindow()?.ViewModel;
        public IViewModel GetFocusedViewModel() => GetFocusedWindow()?.ViewModel;
        public IViewModel GetLastUsedViewModel() => GetLastUsedWindow()?.ViewModel;

        /// <summary>
        /// Null when there is no primary display or no window is open on it.
        /// </summary>
        public IViewModel GetPrimaryViewModel() {
            var id = DisplayService.GetPrimaryDisplay()?.ID;
            if (id == null)
                return null;

            return _surveillanceWindows.Get(id)?.ViewModel;
        }

        private SurveillanceWindow GetActiveWindow() {
            return
                _surveillanceWindows.FirstOrDefault(x => x.IsActive) ??
                _surveillanceWindows.FirstOrDefault();
        }

        private SurveillanceWindow GetFocusedWindow() {
            return
                _surveillanceWindows
                    .Where(x => x.IsActive)
                    .Where(x => x.WindowState != WindowState.Minimized)
                    .FirstOrDefault();
        }

        private SurveillanceWindow GetLastUsedWindow() {
            return LastActiveSurveillanceWindow ?? _surveillanceWindows.FirstOrDefault();
        }

        public SurveillanceViewModel GetViewModelFor(string screenID) {
            return _surveillanceWindows.Get(screenID)?.ViewModel as SurveillanceViewModel;
        }


        #endregion //GetViewModel

        #region Video window

        /// <summary>
        /// Archive mode is set on the view model before the window is created; a given
        /// WindowLocation switches startup placement to manual and applies the rectangle.
        /// </summary>
        private ExternalVideoWindow CreateExternalVideoWindow(VideoWindowOptions videoWindowOptions) {
            Marker marker = videoWindowOptions.ChannelMarker;
            var viewModel = ViewModelFactory.CreateViewModel<ExternalVideoViewModel>(marker);
            if (videoWindowOptions.OpenInArchiveMode) {
                viewModel.OpenArchive(videoWindowOptions.ArchiveTime);
            }
            var window = WindowHelper.CreateWindow<ExternalVideoWindow>(viewModel);

            if (videoWindowOptions.WindowLocation is { } rect) {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = rect.Left;
                window.Top = rect.Top;
                window.Width = rect.Width;
                window.Height = rect.Height;
            }
            return window;
        }

        /// <summary>
        /// Without a timeout, the single video window is closed and replaced. With one, a window is
        /// opened through the multi-window logic; the returned task is not awaited and cannot be
        /// cancelled.
        /// </summary>
        public void ShowVideoWindow(VideoWindowOptions videoWindowOptions) {
            if (!videoWindowOptions.Timeout.HasValue) {
                VideoWindow.Close();
                VideoWindow.OpenIfNoWindow(
                    createWindow: () => CreateExternalVideoWindow(videoWindowOptions)
                );
            } else {
                MultiVideoWindows.OpenOnTimeAsync(
                    videoWindowOptions.Timeout.Value,
                    createWindow: () => CreateExternalVideoWindow(videoWindowOptions),
                    CancellationToken.None
                );
            }
        }

        public void HideVideoWindow() {
            VideoWindow.Close();
        }

        #endregion //Video window

        /// <summary>
        /// ShowAnything runs first so a window can exist to host the dialog; with no surveillance
        /// window, a standard MessageBox is used instead. The dialog task is not awaited.
        /// </summary>
        public void PopMessage(string message) {
            ShowAnything();
            var window = GetActiveWindow();
            if (window != null) {
                DialogManager.ShowMessageAsync(window, "Входящее сообщение", message, MessageDialogStyle.Affirmative);
            } else {
                MessageBox.Show(message, "Incoming message", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
            }
        }

        #region IWindowManager Events

        public event EventHandler WindowActivated;
        public event EventHandler WindowSizeChanged;
        public event EventHandler WindowLocationChanged;
        public event EventHandler WindowFullScreenChanged;

        #endregion IWindowManager Events

        /// <summary>
        /// Matches by view model reference; no window is created when none matches.
        /// </summary>
        public void ShowWindowByViewModel(IViewModel viewModel) {
            var window = _surveillanceWindows.FirstOrDefault(x => x.ViewModel == viewModel);
            if (window == null)
                return;
            WindowHelper.BringToForeground(window);
        }
    }
}
