/*
 * Backs the connection settings page of one video channel. It holds two child view models: one for
 * the connection point (address, ports, login) and one for the manual camera settings, and it
 * merges their unsaved-change and external-change flags into its own. Its commands apply both
 * children in turn while the channel is briefly disabled, run an auto-configure sequence that
 * switches the channel off and on and waits for each IsEnabled change, open discovery and
 * configuration dialogs, and copy or paste both children's settings as clipboard text. Property
 * changes in the children are relayed so that their ports stay in step, and _ignorePropertyChanged
 * mutes that relay during auto-configure. A lifetime token, cancelled on close, bounds every
 * dialog, save and wait; the descriptor's Stopped event cancels the open dialog and its Restarted
 * event rebuilds the children.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Catel;
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.Services;
using TelreRex.ConfiguratorCore.Helpers;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.IPCamsDesc;
using TelreRex.UICommon;

namespace TelreRex.Configurator.ViewModels
{
    public partial class ChannelConnectionSettingsViewModel : ViewModelBase, ISettingsViewModel
    {
        /// <summary>
        /// Each registration backs the property of the same name through GetValue and SetValue, so
        /// assigning that property raises PropertyChanged for it.
        /// </summary>
        [field: NonSerialized]
        public static readonly PropertyData HasUnsavedChangesProperty
            = RegisterProperty<ChannelConnectionSettingsViewModel, bool>(x => x.HasUnsavedChanges);

        [field: NonSerialized]
        public static readonly PropertyData HasExternalChangesProperty
            = RegisterProperty<ChannelConnectionSettingsViewModel, bool>(x => x.HasExternalChanges);

        [field: NonSerialized]
        public static readonly PropertyData ConnectionPointSettingsViewModelProperty
            = RegisterProperty<ChannelConnectionSettingsViewModel, OnvifConnectionPointSettingsViewModel>(x =>
                x.ConnectionPointSettingsViewModel);

        [field: NonSerialized]
        public static readonly PropertyData ManualSettingsViewModelProperty
            = RegisterProperty<ChannelConnectionSettingsViewModel, ChannelManualSettingsViewModel>(x =>
                x.ManualSettingsViewModel);

        [field: NonSerialized] public static readonly PropertyData IsChannelEnabledProperty
            = RegisterProperty<ChannelConnectionSettingsViewModel, bool>(x => x.IsChannelEnabled);

        [field: NonSerialized]
        public static readonly PropertyData IsApplyingInProcessProperty =
            RegisterProperty<ChannelConnectionSettingsViewModel, bool>(x => x.IsApplyingInProcess);

        /// <summary>
        /// Registered for CountdownForCopySettingsEnabled, so the field name differs from the
        /// property it backs.
        /// </summary>
        [field: NonSerialized]
        public static readonly PropertyData CopySettingsCountdownProperty = RegisterProperty<ChannelConnectionSettingsViewModel, int>
            (x => x.CountdownForCopySettingsEnabled);

        [field: NonSerialized]
        public static readonly PropertyData IsCopySettingsCompletedProperty = RegisterProperty<ChannelConnectionSettingsViewModel, bool>
            (x => x.IsCopySettingsCompleted);

        [field: NonSerialized]
        public static readonly PropertyData ShowOnvifConfigButtonProperty = RegisterProperty<ChannelConnectionSettingsViewModel, bool>
            (x => x.ShowOnvifConfigButton);

        /// <summary>
        /// Supplies the channel, the server and the factory for connection settings. Its Restarted
        /// and Stopped handlers are attached in the constructor and removed in CloseAsync.
        /// </summary>
        private readonly ChannelConnectionSettingsDescriptor _settingsDescriptor;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IDialogService _dialogService;
        private readonly IDispatcherService _dispatcherService;
        private readonly ITraceSystem _traceSystem;
        private readonly ChannelManualSettingsReporter _reporter;
        private readonly ICameraModelDescriptionsService _modelsDescriptions;

        /// <summary>
        /// Cancelled and disposed in CloseAsync. It is linked into every dialog, save and wait
        /// token, so closing the view model aborts any await still pending.
        /// </summary>
        private readonly CancellationTokenSource _lifetime;

        /// <summary>
        /// Non-null only while a dialog is open. OnSettingsDescriptorStopped cancels it to end that
        /// dialog, and each dialog method sets it back to null after the using block disposes it.
        /// </summary>
        [field: NonSerialized] private CancellationTokenSource _dialogSession;

        /// <summary>
        /// Keeps ChannelOnPropertyChanged attached to the channel from construction until
        /// CloseAsync disposes the token.
        /// </summary>
        private readonly DisposableToken<IVideoChannel> _channelPropertyChangedSubscription;
        private readonly IShortcutService _shortcutService;

        /// <summary>
        /// Every dialog opened here is shown in this host.
        /// </summary>
        public string DialogHostId => "CameraConnectionDialogHostId";

        /// <summary>
        /// The OR of both children's flags, recomputed by CheckHasUnsavedChanges.
        /// ApplySettingsCommand can run only while it is true.
        /// </summary>
        public bool HasUnsavedChanges
        {
            get => GetValue<bool>(HasUnsavedChangesProperty);
            private set => SetValue(HasUnsavedChangesProperty, value);
        }

        /// <summary>
        /// The OR of both children's external-change flags. RefreshSettingsCommand can run only
        /// while it is true.
        /// </summary>
        public bool HasExternalChanges
        {
            get => GetValue<bool>(HasExternalChangesProperty);
            private set => SetValue(HasExternalChangesProperty, value);
        }

        public Command ApplySettingsCommand { get; }

        public Command RefreshSettingsCommand { get; }
        public Command CameraSecurityShortcutCommand { get; }

        public OnvifConnectionPointSettingsViewModel ConnectionPointSettingsViewModel
        {
            get => GetValue<OnvifConnectionPointSettingsViewModel>(ConnectionPointSettingsViewModelProperty);
            private set => SetValue(ConnectionPointSettingsViewModelProperty, value);
        }

        public ChannelManualSettingsViewModel ManualSettingsViewModel
        {
            get => GetValue<ChannelManualSettingsViewModel>(ManualSettingsViewModelProperty);
            private set => SetValue(ManualSettingsViewModelProperty, value);
        }

        /// <summary>
        /// Mirrors the channel's IsEnabled; ChannelOnPropertyChanged keeps it current.
        /// </summary>
        public bool IsChannelEnabled
        {
            get => GetValue<bool>(IsChannelEnabledProperty);
            private set => SetValue(IsChannelEnabledProperty, value);
        }

        /// <summary>
        /// Re-entry guard for ApplySomething, so an apply and an auto-configure cannot overlap and
        /// repeated clicks are dropped.
        /// </summary>
        public bool IsApplyingInProcess
        {
            get => GetValue<bool>(IsApplyingInProcessProperty);
            private set => SetValue(IsApplyingInProcessProperty, value);
        }

        /// <summary>
        /// Seconds left in the copy countdown. It starts at 3 and the timer lowers it by one each
        /// second; while it is above zero, StartCountdown does nothing.
        /// </summary>
        public int CountdownForCopySettingsEnabled
        {
            get => GetValue<int>(CopySettingsCountdownProperty);
            set => SetValue(CopySettingsCountdownProperty, value);
        }

        /// <summary>
        /// True for about three seconds after the copy countdown reaches zero.
        /// </summary>
        public bool IsCopySettingsCompleted
        {
            get => GetValue<bool>(IsCopySettingsCompletedProperty);
            private set => SetValue(IsCopySettingsCompletedProperty, value);
        }

        /// <summary>
        /// False when the channel, or the manual settings' selected model, reports IsAdam.
        /// </summary>
        public bool ShowOnvifConfigButton
        {
            get => GetValue<bool>(ShowOnvifConfigButtonProperty);
            set => SetValue(ShowOnvifConfigButtonProperty, value);
        }

        /// <summary>
        /// Shared with the reporter and the connection point child; every error message in this
        /// class is queued here.
        /// </summary>
        public SnackbarMessageQueue MessageQueue { get; }

        public Command ShowAutoConfigureOnvifCameraDialogCommand { get; }
        public Command ShowManualConfigureOnvifCameraDialogCommand { get; }

        public Command DiscoveryOnvifCamerasCommand { get; }

        public Command CopySettingsClipboardCommand { get; }

        public Command PasteSettingsClipboardCommand { get; }

        public ChannelConnectionSettingsViewModel(ChannelConnectionSettingsDescriptor settingsDescriptor,
            ICameraModelDescriptionsService modelsDescriptions,
            IViewModelFactory viewModelFactory,
            IDialogService dialogService,
            IDispatcherService dispatcherService,
            ITraceSystem traceSystem,
            IShortcutService shortcutService)
        {
            _shortcutService = shortcutService ?? throw new ArgumentNullException(nameof(shortcutService));
            _settingsDescriptor = settingsDescriptor ?? throw new ArgumentNullException(nameof(settingsDescriptor));
            _settingsDescriptor.Restarted += OnSettingsDescriptorRestarted;
            _settingsDescriptor.Stopped += OnSettingsDescriptorStopped;
            _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            _modelsDescriptions = modelsDescriptions ?? throw new ArgumentNullException(nameof(modelsDescriptions));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
            _lifetime = new CancellationTokenSource();

            MessageQueue = new SnackbarMessageQueue();
            _reporter = new ChannelManualSettingsReporter(MessageQueue, traceSystem.Trace);

            // The first delegate attaches the handler now; the second detaches it when the token
            // is disposed.
            _channelPropertyChangedSubscription = new DisposableToken<IVideoChannel>(_settingsDescriptor.Channel,
                token => token.Instance.PropertyChanged += ChannelOnPropertyChanged,
                token => token.Instance.PropertyChanged -= ChannelOnPropertyChanged);

            IsChannelEnabled = _settingsDescriptor.Channel.IsEnabled;
            ShowOnvifConfigButton = !_settingsDescriptor.Channel.IsAdam;
            // Can execute only with unsaved changes, no apply running, and no validation errors on
            // this view model or the manual child. A missing manual child counts as having no
            // errors.
            ApplySettingsCommand = new Command(() => ApplySomething(ApplySettingsInternal),
                () =>
                HasUnsavedChanges && !IsApplyingInProcess && !HasErrors && !(ManualSettingsViewModel?.HasErrors ?? false));
            RefreshSettingsCommand = new Command(ExecuteRefresh, () => HasExternalChanges);
            ShowAutoConfigureOnvifCameraDialogCommand = new Command(AutoConfigureOnvifCamera);

            ShowManualConfigureOnvifCameraDialogCommand = new Command(ShowManualConfigureOnvifCameraDialog);
            DiscoveryOnvifCamerasCommand = new Command(DiscoveryOnvifCamerasCommandExecute);
            CopySettingsClipboardCommand = new Command(CopySettingsClipboardCommandExecuteAsync);
            PasteSettingsClipboardCommand = new Command(PasteSettingsClipboardCommandExecute);
            CameraSecurityShortcutCommand = new Command(ExecuteCameraSecurityShortcut);
            // The children are built last because the connection point child receives MessageQueue
            // and DiscoveryOnvifCamerasCommand, which are assigned above.
            RefreshConnectionPointSettingsViewModel();
            RefreshManualViewModel();
        }

        /// <summary>
        /// Example: the first call sets 3. The timer callbacks, one second apart on a thread-pool
        /// thread, lower it to 2, 1 and 0. At 0 the timer disposes itself and starts the
        /// three-second completed phase. A call made while the count is above zero changes nothing.
        /// </summary>
        private void StartCountdown()
        {
            // ignored as "already counted"
            if (CountdownForCopySettingsEnabled > 0)
                return;

            CountdownForCopySettingsEnabled = 3;
            var timerForCanSetIsEnabled = new Timer(_ =>
           {
               CountdownForCopySettingsEnabled--;
               if (CountdownForCopySettingsEnabled <= 0)
               {
                   // Exchanging in null means the timer is disposed once, whether the callback or
                   // a later replacement gets to it first.
                   Interlocked.Exchange(ref _timerForCanSetIsEnabled, null)?.Dispose();
                   StartCopySettingsCompleted();
               }
           }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            // Stores the new timer and disposes any earlier one still held in the field.
            Interlocked.Exchange(ref _timerForCanSetIsEnabled, timerForCanSetIsEnabled)?.Dispose();
        }

        /// <summary>
        /// Sets the completed flag. A one-shot-in-effect timer clears it after three seconds and
        /// disposes itself; a call while the flag is still true is ignored.
        /// </summary>
        private void StartCopySettingsCompleted()
        {
            // ignored as "already countered"
            if (IsCopySettingsCompleted)
                return;

            IsCopySettingsCompleted = true;
            var timerForCanSetIsEnabled = new Timer(_ =>
           {
               IsCopySettingsCompleted = false;
               if (!IsCopySettingsCompleted)
               {
                   Interlocked.Exchange(ref _timerForCopySettingsCompleted, null)?.Dispose();
               }
           }, null, TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(3));
            Interlocked.Exchange(ref _timerForCopySettingsCompleted, timerForCanSetIsEnabled)?.Dispose();
        }

        private void ExecuteCameraSecurityShortcut()
        {
            _shortcutService.ShortcutToSelectedCameraSecurity();
        }

        private Timer _timerForCanSetIsEnabled;

        private Timer _timerForCopySettingsCompleted;

        /// <summary>
        /// Event handlers are detached first so that no refresh starts during teardown. The
        /// lifetime token is then cancelled to end open dialogs and pending waits, and only after
        /// that are the children closed and the queue disposed.
        /// </summary>
        protected override async Task CloseAsync()
        {
            _channelPropertyChangedSubscription.Dispose();

            _settingsDescriptor.Stopped -= OnSettingsDescriptorStopped;
            _settingsDescriptor.Restarted -= OnSettingsDescriptorRestarted;

            _lifetime.Cancel();
            _lifetime.Dispose();

            if (ConnectionPointSettingsViewModel is not null)
            {
                // Each child is closed through CancelAndCloseViewModelAsync, and the property is
                // cleared so the flag checks see it as absent.
                await ConnectionPointSettingsViewModel.CancelAndCloseViewModelAsync();
                ConnectionPointSettingsViewModel = null;
            }

            if (ManualSettingsViewModel is not null)
            {
                await ManualSettingsViewModel.CancelAndCloseViewModelAsync();
                ManualSettingsViewModel = null;
            }

            MessageQueue.Clear();
            MessageQueue.Dispose();

            await base.CloseAsync();
        }

        /// <summary>
        /// True only while auto-configure runs. Both child PropertyChanged handlers return early
        /// while it is set, so ports are not relayed and change flags are not recomputed during the
        /// saves. It is reset in a finally block.
        /// </summary>
        private bool _ignorePropertyChanged;

        /// <summary>
        /// Builds the dialog from the channel and the current connection point model. Only a bool
        /// true result counts as accepted; null or any other object is a rejection. On acceptance,
        /// the ONVIF settings model of the dialog's child, or null when that child is of another
        /// type, is passed to RefreshManualViewModel.
        /// </summary>
        private async void ShowManualConfigureOnvifCameraDialog()
        {
            var onvifSetting = _viewModelFactory.CreateViewModel<ConfigureOnvifCameraViewModel>(
                new ChannelOnvifSettingsDescriptor(_settingsDescriptor.Channel,
                    ConnectionPointSettingsViewModel.Model), null);
            object result;
            // The dialog ends when the view model closes through _lifetime or when the descriptor
            // stops through _dialogSession.
            using (_dialogSession = new CancellationTokenSource())
            using (var combined =
                   CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, _dialogSession.Token))
                result = await _dialogService.ShowDialogAsync(onvifSetting, DialogHostId, combined.Token);

            _dialogSession = null;

            bool accepted = false;
            if (result is bool boolResult)
                accepted = boolResult;

            if (accepted)
            {
                IChannelOnvifSettings onvifSettings = null;
                if (onvifSetting.OnvifSettingsViewModel is ChannelOnvifSettingsViewModel onvifViewModel)
                    onvifSettings = onvifViewModel.Model;

                RefreshManualViewModel(onvifSettings);
            }
        }

        /// <summary>
        /// Runs through ApplySomething, so it is guarded against overlap and its errors go to the
        /// snackbar. It mutes the relays and clears both flags, and if the channel is on it
        /// disables it and waits three seconds. It then forces the manual model to the
        /// unknown-ONVIF model with both ports set to the connection point's ONVIF port and saves
        /// whichever model is dirty. Finally it sets the auto-connect state, enables the channel,
        /// and waits for the states enable, disable and enable in turn.
        /// </summary>
        private void AutoConfigureOnvifCamera()
        {
            ApplySomething(async () =>
            {
                bool reEnable = false;
                try
                {
                    _ignorePropertyChanged = true;
                    HasExternalChanges = false;
                    HasUnsavedChanges = false;
                    var channel = _settingsDescriptor.Channel;
                    if (channel.IsEnabled)
                    {
                        channel.Disable();
                        reEnable = true;
                        await Task.Delay(TimeSpan.FromSeconds(3), _lifetime.Token);
                    }

                    int errorsCounter = 0;
                    // Counts every message this reporter receives. A nonzero count skips the waits
                    // that remain.
                    var reporter = new OnlyErrorsReporter(message =>
                    {
                        ++errorsCounter;
                        _traceSystem.Trace(message);
                    });

                    // A single 16-second budget covers both saves and all three waits. When it
                    // runs out, the await throws OperationCanceledException, which ApplySomething
                    // reports as a server timeout.
                    using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(16));
                    using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token);
                    // The observer lives until the try block ends, so errors reported during the
                    // waits still reach the counter.
                    using var observer = channel.CreateStatisticObserver(reporter);
                    var connectionPoint = ConnectionPointSettingsViewModel?.Model;
                    if (connectionPoint != null)
                    {
                        var settings = ManualSettingsViewModel?.Model;
                        if (settings != null)
                        {
                            settings.SetModelToUnknowOnvif();
                            settings.PortForDetector = connectionPoint.PortOnvif;
                            settings.PortOnvif = connectionPoint.PortOnvif;

                            if (settings.HasUnsavedChanges)
                                await settings.SaveAsync(_traceSystem.Trace, combined.Token);
                        }

                        if (connectionPoint.HasUnsavedChanges)
                            await connectionPoint.SaveAsync(_traceSystem.Trace, combined.Token);
                    }

                    channel.SetAutoConnectToOnvifCameraState();
                    channel.Enable();
                    // Cleared once Enable has run, so the finally block does not enable the
                    // channel a second time.
                    reEnable = false;

                    // The counter is reread before each wait, so an error reported during one wait
                    // stops the waits after it.
                    if (errorsCounter == 0)
                        await WaitForEnableAsync(channel, combined.Token);
                    if (errorsCounter == 0)
                        await WaitForDisableAsync(channel, combined.Token);
                    if (errorsCounter == 0)
                        await WaitForEnableAsync(channel, combined.Token);
                }
                finally
                {
                    // A step that failed before the channel was switched on turns it back on.
                    if (reEnable)
                        _settingsDescriptor.Channel.Enable();
                    _ignorePropertyChanged = false;
                    // Runs on success and on failure, rebuilding both children so that they show
                    // what was actually stored.
                    ExecuteRefresh();
                }
            });
        }

        private Task WaitForEnableAsync(IVideoChannel channel, CancellationToken cancellationToken)
        {
            return WaitForChannelStateAsync(channel, true, cancellationToken);
        }

        private Task WaitForDisableAsync(IVideoChannel channel, CancellationToken cancellationToken)
        {
            return WaitForChannelStateAsync(channel, false, cancellationToken);
        }

        /// <summary>
        /// Returns at once if the channel is already in the wanted state. Otherwise it completes on
        /// the first IsEnabled change to that state. Cancelling the token marks the task cancelled,
        /// so the await throws an OperationCanceledException; the handler is detached on every
        /// exit.
        /// </summary>
        private async Task WaitForChannelStateAsync(IVideoChannel channel, bool isEnabled,
            CancellationToken cancellationToken)
        {
            if (channel.IsEnabled == isEnabled)
                return;

            var tcs = new TaskCompletionSource<bool>();
            using var observer = new DisposableToken<IVideoChannel>(channel, token =>
            {
                token.Instance.PropertyChanged += OnChannelPropertyChanged;
            }, token =>
            {
                token.Instance.PropertyChanged -= OnChannelPropertyChanged;
            });
            using var registration = cancellationToken.Register(() => tcs.TrySetCanceled());
            await tcs.Task;

            void OnChannelPropertyChanged(object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == nameof(IVideoChannel.IsEnabled) && channel.IsEnabled == isEnabled)
                    tcs.TrySetResult(true);
            }
        }

        /// <summary>
        /// Shows the discovery dialog for the descriptor's server. A CameraDescriptor result copies
        /// the host and port of its Url into IP and PortOnvif; any other result, including null,
        /// changes nothing. Uri.Port gives the scheme's default port, for example 80 for http, when
        /// the URL names no port.
        /// </summary>
        private async void DiscoveryOnvifCamerasCommandExecute()
        {
            var discoveryVM = _viewModelFactory.CreateViewModel<DiscoveryOnvifCameraViewModel>(_settingsDescriptor.Server, null);
            object result;
            using (_dialogSession = new CancellationTokenSource())
            using (var combined =
                   CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, _dialogSession.Token))
                result = await _dialogService.ShowDialogAsync(discoveryVM, DialogHostId, combined.Token);

            _dialogSession = null;

            if (result is DiscoveryOnvifCameraViewModel.CameraDescriptor descriptor)
            {
                ConnectionPointSettingsViewModel.IP = descriptor.Url.Host;
                ConnectionPointSettingsViewModel.PortOnvif = descriptor.Url.Port;
            }
        }

        /// <summary>
        /// Opens the wizard with the channel, the pair of model descriptions and the shared queue.
        /// A bool true result rebuilds both children; any other result leaves them as they are.
        /// </summary>
        private async void ShowRegistratorWizardDialog((CameraModelDescription, CameraModelDescription) modelDescriptions)
        {
            var registratorWizardDialog = _viewModelFactory.CreateViewModel<RegistratorWizardViewModel>(
                 new RegistratorWizardViewModel.ConstructorArgs(_settingsDescriptor.Channel, modelDescriptions, MessageQueue), null);
            object result;
            using (_dialogSession = new CancellationTokenSource())
            using (var combined =
                   CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, _dialogSession.Token))
                result = await _dialogService.ShowDialogAsync(registratorWizardDialog, DialogHostId, combined.Token);

            _dialogSession = null;

            bool accepted = false;
            if (result is bool boolResult)
                accepted = boolResult;

            if (accepted)
            {
                RefreshConnectionPointSettingsViewModel();
                RefreshManualViewModel();
            }
        }

        /// <summary>
        /// A restart replaces both children and recomputes both flags.
        /// </summary>
        private void OnSettingsDescriptorRestarted(object sender, EventArgs eventArgs)
        {
            ExecuteRefresh();
        }

        /// <summary>
        /// Cancels only the dialog currently open; when none is open this does nothing.
        /// </summary>
        private void OnSettingsDescriptorStopped(object sender, EventArgs eventArgs)
        {
            _dialogSession?.Cancel();
        }

        /// <summary>
        /// Only IsEnabled and IsAdam are relayed; every other channel property is ignored. The
        /// IsAdam branch reads the descriptor's channel rather than the sender.
        /// </summary>
        private void ChannelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            var channel = (IVideoChannel)sender;
            if (args.PropertyName == nameof(IChannel.IsEnabled))
            {
                IsChannelEnabled = channel.IsEnabled;
                return;
            }

            if (args.PropertyName == nameof(IChannel.IsAdam))
            {
                ShowOnvifConfigButton = !_settingsDescriptor.Channel.IsAdam;
                return;
            }
        }

        /// <summary>
        /// Creates a new child on each call. It assigns the child, recomputes both flags and
        /// subscribes before it unsubscribes the old child, so the property never points at a
        /// closed child. The old child is closed in the background, and TaskWatcher reports a
        /// failure with the given message.
        /// </summary>
        private void RefreshConnectionPointSettingsViewModel()
        {
            var lastViewModel = ConnectionPointSettingsViewModel;
            var ctorArgs = new OnvifConnectionPointSettingsViewModel.ConstructorArgs(
                                _settingsDescriptor.CreateOnvifConnectionSettings,
                                MessageQueue,
                                _traceSystem,
                                DiscoveryOnvifCamerasCommand);
            var viewModel = _viewModelFactory.CreateViewModel<OnvifConnectionPointSettingsViewModel>(
                ctorArgs,
                null);

            ConnectionPointSettingsViewModel = viewModel;
            CheckHasUnsavedChanges();
            CheckHasExternalChanges();
            if (viewModel is not null)
                viewModel.PropertyChanged += ConnectionPointSettingsViewModelOnPropertyChanged;

            if (lastViewModel is not null)
            {
                lastViewModel.PropertyChanged -= ConnectionPointSettingsViewModelOnPropertyChanged;
                TaskWatcher.Watch(lastViewModel.CancelAndCloseViewModelAsync(), $"{lastViewModel}.CancelAndCloseViewModelAsync() failed");
            }
        }

        /// <summary>
        /// Copies both values into the current connection point child.
        /// </summary>
        private void SetCredentials(Credential credential)
        {
            ConnectionPointSettingsViewModel.Login = credential.Login;
            ConnectionPointSettingsViewModel.Password = credential.Password;
        }

        /// <summary>
        /// A change to PortOnvif is copied into both PortForDetector and PortOnvif of the manual
        /// model, so all three ports hold the same value, as auto-configure also does.
        /// </summary>
        private void ConnectionPointSettingsViewModelOnPropertyChanged(object sender,
            PropertyChangedEventArgs args)
        {
            if (_ignorePropertyChanged)
                return;

            if (args.PropertyName == nameof(ConnectionPointSettingsViewModel.HasUnsavedChanges))
            {
                CheckHasUnsavedChanges();
                return;
            }

            if (args.PropertyName == nameof(ConnectionPointSettingsViewModel.HasExternalChanges))
            {
                CheckHasExternalChanges();
                return;
            }

            if (args.PropertyName == nameof(ConnectionPointSettingsViewModel.PortOnvif))
            {
                if (ManualSettingsViewModel is not null)
                {
                    var connectionPoint = (OnvifConnectionPointSettingsViewModel)sender;
                    ManualSettingsViewModel.Model.PortForDetector = connectionPoint.PortOnvif;
                    ManualSettingsViewModel.Model.PortOnvif = connectionPoint.PortOnvif;
                }
            }
        }

        /// <summary>
        /// A RTSP port is copied to the connection point's Port only when it has a value. Selecting
        /// a model sets PortOnvif to that model's PortHTTP, or to 80 when no model is selected; the
        /// connection point handler then relays that port back into the manual model.
        /// ShowOnvifConfigButton changes only when a model is selected.
        /// </summary>
        private void ManualSettingsViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (_ignorePropertyChanged)
                return;

            if (args.PropertyName == nameof(ManualSettingsViewModel.PortRTSP) &&
                ConnectionPointSettingsViewModel is not null)
            {
                var manualSettings = (ChannelManualSettingsViewModel)sender;
                var portRTSP = manualSettings.PortRTSP;
                if (portRTSP.HasValue)
                    ConnectionPointSettingsViewModel.Port = portRTSP.Value;
            }
            else if (args.PropertyName == nameof(ChannelManualSettingsViewModel.SelectedModel) && ConnectionPointSettingsViewModel is not null)
            {
                var manualSettings = (ChannelManualSettingsViewModel)sender;
                ConnectionPointSettingsViewModel.PortOnvif = manualSettings.SelectedModel?.PortHTTP ?? 80;
                if (ManualSettingsViewModel.SelectedModel is not null)
                    ShowOnvifConfigButton = !ManualSettingsViewModel.SelectedModel.IsAdam;
            }
            else if (args.PropertyName == nameof(ChannelManualSettingsViewModel.HasUnsavedChanges))
            {
                CheckHasUnsavedChanges();
            }
            else if (args.PropertyName == nameof(ChannelManualSettingsViewModel.HasExternalChanges))
            {
                CheckHasExternalChanges();
            }
        }

        private void CheckHasExternalChanges()
        {
            // A child that is null counts as having no external changes.
            HasExternalChanges = ConnectionPointSettingsViewModel?.HasExternalChanges == true ||
                                 ManualSettingsViewModel?.HasExternalChanges == true;
        }

        private void CheckHasUnsavedChanges()
        {
            // A child that is null counts as having no unsaved changes.
            HasUnsavedChanges = ConnectionPointSettingsViewModel?.HasUnsavedChanges == true ||
                                ManualSettingsViewModel?.HasUnsavedChanges == true;
        }

        /// <summary>
        /// This async void wrapper drops a call while another is running. Cancellation and timeout
        /// exceptions become the server-timeout message, an AggregateException queues one message
        /// per inner exception, and any other exception queues its own message. The guard flag is
        /// cleared on every path.
        /// </summary>
        private async void ApplySomething(Func<Task> action)
        {
            if (IsApplyingInProcess)
                return;
            IsApplyingInProcess = true;
            try
            {
                await action();
            }
            catch (OperationCanceledException)
            {
                MessageQueue.Enqueue($"{Localization.SetSettingError}: {Localization.ServerTimeoutError}");
            }
            catch (TimeoutException)
            {
                MessageQueue.Enqueue($"{Localization.SetSettingError}: {Localization.ServerTimeoutError}");
            }
            catch (AggregateException aggregateException)
            {
                foreach (var exception in aggregateException.InnerExceptions)
                {
                    MessageQueue.Enqueue($"{Localization.SetSettingError}: {exception.Message}");
                }
            }
            catch (Exception ex)
            {
                MessageQueue.Enqueue($"{Localization.SetSettingError}: {ex.Message}");
            }
            finally
            {
                IsApplyingInProcess = false;
            }
        }

        /// <summary>
        /// If the channel was on, it is disabled first. The connection point and then the manual
        /// settings are applied within one eight-second budget, and a failure in the first skips
        /// the second. In the finally block the channel is re-enabled after a three-second delay,
        /// but only if it was on at the start.
        /// </summary>
        private async Task ApplySettingsInternal()
        {
            var channel = _settingsDescriptor.Channel;
            bool channelIsEnabled = channel.IsEnabled;
            if (channelIsEnabled)
            {
                channel.Disable();
            }

            try
            {
                using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(8)))
                using (var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token))
                {
                    if (ConnectionPointSettingsViewModel is not null)
                        await ConnectionPointSettingsViewModel.ExecuteApplySettingAsync(combined.Token);
                    if (ManualSettingsViewModel is not null)
                        await ManualSettingsViewModel.ExecuteApplySettingAsync(combined.Token);
                }
            }
            finally
            {
                if (channelIsEnabled)
                {
                    await Task.Delay(TimeSpan.FromSeconds(3), _lifetime.Token);
                    channel.Enable();
                }
            }
        }

        /// <summary>
        /// When the clipboard holds no text, a message is queued and nothing changes. Otherwise the
        /// same text is applied to both children, and RaiseAllPropertiesChanged makes their bound
        /// properties be read again.
        /// </summary>
        private void PasteSettingsClipboardCommandExecute()
        {
            var value = Clipboard.GetData(DataFormats.Text);
            if (value == null)
            {
                MessageQueue.Enqueue("Буфер обмена содержит неверный формат");
                return;
            }

            var text = value.ToString();

            ConverterSettingsHelper.ApplyOnvifConnectionPointSettings(text, ConnectionPointSettingsViewModel.Model);
            ConverterSettingsHelper.ApplyChannelManualSettings(text, ManualSettingsViewModel);

            ConnectionPointSettingsViewModel.RaiseAllPropertiesChanged();
            ManualSettingsViewModel.RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Starts the countdown, then gives the password refresh up to three seconds before it
        /// reads the models. The connection point and manual settings are serialized as two lines,
        /// and a clipboard failure appears in the snackbar.
        /// </summary>
        private async void CopySettingsClipboardCommandExecuteAsync()
        {
            StartCountdown();

            // wait while password is refreshed
            var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(3));
            using (var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token))
            {
                await ConnectionPointSettingsViewModel.RefreshChannelPasswordAsync(combined.Token);
            }

            var text = new StringBuilder()
                .AppendLine(ConverterSettingsHelper.SerializeOnvifConnectionPointSettings(ConnectionPointSettingsViewModel?.Model))
                .AppendLine(ConverterSettingsHelper.SerializeChannelManualSettings(ManualSettingsViewModel?.Model))
                .ToString();

            try
            {
                Clipboard.SetText(text, TextDataFormat.Text);
            }
            catch (Exception ex)
            {
                MessageQueue.Enqueue(ex.Message);
            }
        }

        /// <summary>
        /// Both flags are recomputed after both children are rebuilt, because the connection point
        /// refresh computes them while the old manual child is still in place.
        /// </summary>
        private void ExecuteRefresh()
        {
            RefreshConnectionPointSettingsViewModel();
            RefreshManualViewModel();

            CheckHasUnsavedChanges();
            CheckHasExternalChanges();
        }
    }
}
