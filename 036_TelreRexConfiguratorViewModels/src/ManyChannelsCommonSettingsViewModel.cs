/*
 * Edits settings shared by several channels at once: an enabled flag, a channel name and a
 * location on the model, plus connection-point and manual settings held in two child view models.
 * InitializeAsync creates the shared settings from the descriptor. Edits to the enabled flag, name
 * and location are sent to the model as soon as they change, and model changes are copied back on
 * the dispatcher. The children's unsaved and external-change flags are combined into this view
 * model's flags, which enable the apply and refresh commands. Applying turns the channels off,
 * applies both children under one shared timeout, then turns the channels back on.
 */
using Catel.Data;
using Catel.MVVM;
using Catel.Logging;
using Catel.Services;
using TelreRex;
using TelreRex.UICommon;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models;
using TelreRex.ConfiguratorCore.Helpers;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MaterialDesignThemes.Wpf;

namespace TelreRex.Configurator.ViewModels
{
    public partial class ManyChannelsCommonSettingsViewModel : ViewModelBase, ISettingsViewModel
    {
        #region Fields

        public static readonly PropertyData CommonSettingsProperty = RegisterProperty<ManyChannelsCommonSettingsViewModel, ManyChannelsCommonSettings>(x => x.CommonSettings);

        public static readonly PropertyData CountdownForIsChannelEnabledProperty = RegisterProperty<ManyChannelsCommonSettingsViewModel, int>(x => x.CountdownForIsChannelEnabled);

        public static readonly PropertyData IsEnabledProperty = RegisterProperty<ManyChannelsCommonSettingsViewModel, bool?>(x => x.IsEnabled);

        public static readonly PropertyData ChannelNameProperty = RegisterProperty<ManyChannelsCommonSettingsViewModel, string>(x => x.ChannelName);

        /// <summary>
        /// Backs the Location property, despite the registration's name.
        /// </summary>
        public static readonly PropertyData GroupNameProperty = RegisterProperty<ManyChannelsCommonSettingsViewModel, string>(x => x.Location);

        public static readonly PropertyData ConnectionPointSettingsViewModelProperty = RegisterProperty<ManyChannelsCommonSettingsViewModel, OnvifConnectionPointSettingsViewModel>(x => x.ConnectionPointSettingsViewModel);

        public static readonly PropertyData ManualSettingsViewModelProperty = RegisterProperty<ManyChannelsCommonSettingsViewModel, ChannelManualSettingsViewModel>(x => x.ManualSettingsViewModel);


        public static readonly PropertyData HasUnsavedChangesProperty = RegisterProperty<ManyChannelsCommonSettingsViewModel, bool>(x => x.HasUnsavedChanges);

        public static readonly PropertyData HasExternalChangesProperty = RegisterProperty<ManyChannelsCommonSettingsViewModel, bool>(x => x.HasExternalChanges);

        public static readonly PropertyData IsApplyingInProcessProperty = RegisterProperty<ManyChannelsCommonSettingsViewModel, bool>(x => x.IsApplyingInProcess);

        private readonly ManyChannelsCommonSettingsDescriptor _settingsDescriptor;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly ICameraModelDescriptionsService _descriptionsService;
        private readonly IDispatcherService _dispatcherService;
        private readonly ITraceSystem _traceSystem;


        /// <summary>
        /// Cancelled in CloseAsync and linked into every 16-second timeout, so closing the view
        /// stops in-flight name, location and apply calls.
        /// </summary>
        private readonly CancellationTokenSource _lifetime;

        /// <summary>
        /// Replaced and disposed through Interlocked.Exchange, because both the timer callback and
        /// StartCountdown swap it.
        /// </summary>
        private Timer _timerForCanSetIsEnabled;

        private readonly ChannelManualSettingsReporter _reporter;

        #endregion


        #region Properties

        /// <summary>
        /// Catel's model for this view model; with SupportIEditableObject off, no begin or cancel
        /// edit calls are made on it.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public ManyChannelsCommonSettings CommonSettings
        {
            get => GetValue<ManyChannelsCommonSettings>(CommonSettingsProperty);

            private set => SetValue(CommonSettingsProperty, value);
        }


        public int CountdownForIsChannelEnabled
        {
            get => GetValue<int>(CountdownForIsChannelEnabledProperty);

            private set => SetValue(CountdownForIsChannelEnabledProperty, value);
        }


        /// <summary>
        /// Mapped by Catel to the model's property of the same name; null is a value that no branch
        /// in OnPropertyChanged sends to the channels.
        /// </summary>
        [ViewModelToModel]
        public bool? IsEnabled
        {
            get => GetValue<bool?>(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public string ChannelName
        {
            get => GetValue<string>(ChannelNameProperty);
            set => SetValue(ChannelNameProperty, value);
        }

        public string Location
        {
            get => GetValue<string>(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }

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

        public bool HasUnsavedChanges
        {
            get => GetValue<bool>(HasUnsavedChangesProperty);
            private set => SetValue(HasUnsavedChangesProperty, value);
        }


        public bool HasExternalChanges
        {
            get => GetValue<bool>(HasExternalChangesProperty);
            private set => SetValue(HasExternalChangesProperty, value);
        }


        public bool IsApplyingInProcess
        {
            get => GetValue<bool>(IsApplyingInProcessProperty);
            private set => SetValue(IsApplyingInProcessProperty, value);
        }

        public Command ApplySettingsCommand { get; }

        public Command RefreshSettingsCommand { get; }

        public Command ImportSettingsCommand { get; }

        public SnackbarMessageQueue MessageQueue { get; }


        #endregion

        #region Constructors

        public ManyChannelsCommonSettingsViewModel(
            ManyChannelsCommonSettingsDescriptor settingsDescriptor,
            IViewModelFactory viewModelFactory,
            ICameraModelDescriptionsService descriptionsService,
            IDispatcherService dispatcherService,
            ITraceSystem traceSystem)
        {
            _settingsDescriptor = settingsDescriptor
                ?? throw new ArgumentNullException(nameof(settingsDescriptor));
            _viewModelFactory = viewModelFactory
                ?? throw new ArgumentNullException(nameof(viewModelFactory));
            _descriptionsService = descriptionsService
                ?? throw new ArgumentNullException(nameof(descriptionsService));
            _dispatcherService = dispatcherService
                ?? throw new ArgumentNullException(nameof(dispatcherService));
            _traceSystem = traceSystem
                ?? throw new ArgumentNullException(nameof(traceSystem));


            _lifetime = new CancellationTokenSource();


            MessageQueue = new SnackbarMessageQueue();

            _reporter = new ChannelManualSettingsReporter(
                MessageQueue,
                _traceSystem.Trace!);


            // Apply needs unsaved changes, no apply already running, and no validation errors here
            // or on the manual child; a missing manual child counts as error-free.
            ApplySettingsCommand = new Command(
                ExecuteApplySettings,
                () => HasUnsavedChanges
                    && !IsApplyingInProcess
                    && !HasErrors
                    && !(ManualSettingsViewModel?.HasErrors ?? false));

            RefreshSettingsCommand = new Command(
                ExecuteRefresh,
                () => HasExternalChanges);

            ImportSettingsCommand = new Command(ExecuteImportSettings);

            // These run before InitializeAsync, so the children are built from the descriptor
            // before CommonSettings exists.
            RefreshConnectionPointSettingsViewModel();
            RefreshManualViewModel();
        }

        #endregion

        #region Overrides

        protected override Task InitializeAsync()
        {
            // Validation runs at once instead of waiting for a first save, so HasErrors is current
            // when the apply command checks it.
            DeferValidationUntilFirstSaveCall = false;

            CommonSettings = _settingsDescriptor.Create();

            // Copying the model's values into these properties goes through OnPropertyChanged,
            // whose match check keeps them from being sent back.
            ChannelName = CommonSettings.ChannelName;

            Location = CommonSettings.Location;

            return base.InitializeAsync();
        }


        protected override async Task CloseAsync()
        {
            // Cancelling first stops pending model writes and keeps the apply finally block from
            // turning the channels back on.
            _lifetime.Cancel();


            if (ConnectionPointSettingsViewModel is not null)
            {
                await ConnectionPointSettingsViewModel.CancelAndCloseViewModelAsync();

                ConnectionPointSettingsViewModel = null;
            }

            if (ManualSettingsViewModel is not null)
            {
                await ManualSettingsViewModel.CancelAndCloseViewModelAsync();

                ManualSettingsViewModel = null;
            }


            // Taking the timer out atomically stops a callback that is still running from
            // disposing the same timer a second time.
            Interlocked.Exchange(
                ref _timerForCanSetIsEnabled,
                null)?.Dispose();

            MessageQueue.Dispose();

            // Expects InitializeAsync to have set CommonSettings.
            CommonSettings.Dispose();

            _lifetime.Dispose();

            await base.CloseAsync();
        }


        protected override async void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IsEnabled):
                    {
                        // A null new value fails the pattern and sends nothing. A value equal to
                        // the channels' shared value is also skipped, so values coming back from
                        // the model are not sent again.
                        if (e.NewValue is bool newIsEnabled &&
                            IsEnabled != CommonSettings.TryGetSameValueOfIsEnabled())
                        {
                            try
                            {
                                if (newIsEnabled)
                                {
                                    CommonSettings.EnableChannels();
                                }
                                else
                                {
                                    CommonSettings.DisableChannels();
                                }
                            }
                            catch (Exception exception)
                            {
                                MessageQueue.Enqueue($"{Localization.SetSettingError}: {exception.Message}");
                            }


                            // Runs even when enabling or disabling threw, so the countdown starts
                            // after every attempted toggle.
                            StartCountdown();
                        }
                    }
                    break;
                case nameof(ChannelName):
                    {
                        if (e.NewValue is string newChannelName
                            && ChannelName != CommonSettings.TryGetSameValueOfChannelName())
                        {
                            try
                            {
                                // Each name change gets its own 16-second limit, which is also cut
                                // short if the view closes.
                                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(16));

                                using var combined =
                                    CancellationTokenSource.CreateLinkedTokenSource(
                                        _lifetime.Token,
                                        timeout.Token);

                                // Awaited with ConfigureAwait(false), so the base notification
                                // below may run off the UI thread for this case.
                                await CommonSettings
                                    .SetChannelNamesAsync(
                                        newChannelName,
                                        combined.Token,
                                        _traceSystem.Trace!)
                                    .ConfigureAwait(false);
                            }
                            catch (Exception exception)
                            {
                                MessageQueue.Enqueue($"{Localization.SetSettingError}: {exception.Message}");
                            }
                        }
                    }
                    break;
                case nameof(Location):
                    {
                        // Same guard as for the name: values that match the shared location, such
                        // as ones copied back from the model, are not resent.
                        if (e.NewValue is string newGroup &&
                            Location != CommonSettings.TryGetSameValueOfLocation())
                        {
                            try
                            {
                                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(16));

                                using var combined =
                                    CancellationTokenSource.CreateLinkedTokenSource(
                                        _lifetime.Token,
                                        timeout.Token);

                                await CommonSettings
                                    .SetLocationNamesAsync(
                                        newGroup,
                                        combined.Token,
                                        _traceSystem.Trace!)
                                    .ConfigureAwait(false);
                            }
                            catch (Exception exception)
                            {
                                MessageQueue.Enqueue($"{Localization.SetSettingError}: {exception.Message}");
                            }
                        }
                    }
                    break;
            }

            base.OnPropertyChanged(e);
        }


        /// <summary>
        /// Model notifications may arrive on another thread, so the copies into the view model are
        /// queued on the dispatcher.
        /// </summary>
        protected override void OnModelPropertyChanged(
            object? sender,
            PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // Matches the model's property by the same name; assigning ChannelName then passes
                // through OnPropertyChanged, where the match check stops a round trip.
                case nameof(ChannelName):
                    {
                        _dispatcherService
                            .BeginInvokeIfRequired(
                                () => ChannelName = CommonSettings.ChannelName);
                    }
                    break;
                case nameof(Location):
                    {
                        _dispatcherService
                            .BeginInvokeIfRequired(
                                () => Location = CommonSettings.Location);
                    }
                    break;
            }

            base.OnModelPropertyChanged(sender, args);
        }


        #endregion


        #region Methods

        /// <summary>
        /// Counts from 3 down to 0, one step per second. The first tick comes 1 second after the
        /// call, giving 2, then 1, then 0 at about 3 seconds, when the timer disposes itself.
        /// Calling again disposes any running timer and restarts from 3.
        /// </summary>
        private void StartCountdown()
        {
            CountdownForIsChannelEnabled = 3;

            Timer timer = new Timer(
                _ =>
                {
                    // Runs on a thread-pool thread, since System.Threading.Timer callbacks do.
                    CountdownForIsChannelEnabled--;

                    if (CountdownForIsChannelEnabled <= 0)
                    {
                        Interlocked.Exchange(
                            ref _timerForCanSetIsEnabled,
                            null)?.Dispose();
                    }
                },
                null,
                dueTime: TimeSpan.FromSeconds(1),
                period: TimeSpan.FromSeconds(1));


            Interlocked.Exchange(
                ref _timerForCanSetIsEnabled,
                timer)?.Dispose();
        }


        /// <summary>
        /// True when either child reports external changes; a missing child counts as false.
        /// </summary>
        private void CheckHasExternalChanges()
        {
            HasExternalChanges = ConnectionPointSettingsViewModel?.HasExternalChanges == true ||
                ManualSettingsViewModel?.HasExternalChanges == true;
        }


        /// <summary>
        /// True when either child has unsaved changes; a missing child counts as false.
        /// </summary>
        private void CheckHasUnsavedChanges()
        {
            HasUnsavedChanges = ConnectionPointSettingsViewModel?.HasUnsavedChanges == true ||
                                ManualSettingsViewModel?.HasUnsavedChanges == true;
        }


        /// <summary>
        /// Builds a new connection-point child, with the descriptor's factory passed as a delegate,
        /// and makes it current. It then subscribes to the new child before detaching the old one.
        /// The old child is closed without awaiting, and Watch reports a failure of that close.
        /// </summary>
        private void RefreshConnectionPointSettingsViewModel()
        {
            var oldConnectionPointSettingsViewModel = ConnectionPointSettingsViewModel;

            var connectionPointSettingsViewModel = _viewModelFactory
                .CreateViewModel<OnvifConnectionPointSettingsViewModel>(
                    new OnvifConnectionPointSettingsViewModel.ConstructorArgs(
                        _settingsDescriptor.CreateOnvifConnectionSettings,
                        MessageQueue,
                        _traceSystem,
                        _descriptionsService));

            ConnectionPointSettingsViewModel = connectionPointSettingsViewModel;


            // Recomputed right away because the flags must now reflect the new child, not the
            // replaced one.
            CheckHasUnsavedChanges();

            CheckHasExternalChanges();


            if (connectionPointSettingsViewModel is not null)
            {
                connectionPointSettingsViewModel.PropertyChanged += ConnectionPointSettingsViewModelOnPropertyChanged;
            }

            if (oldConnectionPointSettingsViewModel is not null)
            {
                oldConnectionPointSettingsViewModel.PropertyChanged -= ConnectionPointSettingsViewModelOnPropertyChanged;

                oldConnectionPointSettingsViewModel
                    .CancelAndCloseViewModelAsync()
                    .Watch($"{oldConnectionPointSettingsViewModel}.CancelAndCloseViewModelAsync() failed");
            }
        }

        /// <summary>
        /// Passes only the two change flags from the connection-point child up into this view
        /// model's combined flags.
        /// </summary>
        private void ConnectionPointSettingsViewModelOnPropertyChanged(
            object? sender,
            PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(ConnectionPointSettingsViewModel.HasUnsavedChanges):
                    {
                        CheckHasUnsavedChanges();
                    }
                    break;
                case nameof(ConnectionPointSettingsViewModel.HasExternalChanges):
                    {
                        CheckHasExternalChanges();
                    }
                    break;
            }
        }


        /// <summary>
        /// Requires ConnectionPointSettingsViewModel to be set; copies both fields of the
        /// credential into it.
        /// </summary>
        private void SetCredentials(Credential credential)
        {
            ConnectionPointSettingsViewModel.Login = credential.Login;
            ConnectionPointSettingsViewModel.Password = credential.Password;
        }


        private void ManualSettingsViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // Copies a non-null RTSP port from the manual child into the connection point's
                // Port, and only when both children exist.
                case nameof(ManualSettingsViewModel.PortRTSP):
                    {
                        if (ManualSettingsViewModel is not null &&
                            ConnectionPointSettingsViewModel is not null &&
                            ManualSettingsViewModel.PortRTSP is not null)
                        {
                            ConnectionPointSettingsViewModel.Port = ManualSettingsViewModel.PortRTSP;
                        }
                    }
                    break;
                case nameof(ManualSettingsViewModel.HasUnsavedChanges):
                    {
                        CheckHasUnsavedChanges();
                    }
                    break;
                case nameof(ManualSettingsViewModel.HasExternalChanges):
                    {
                        CheckHasExternalChanges();
                    }
                    break;
            }
        }


        /// <summary>
        /// Async void, so re-entry is guarded here as well as by the command's CanExecute. Example:
        /// with IsEnabled true, channels go off, both children apply, there is a 3-second wait,
        /// then the channels come back on. With IsEnabled false, nothing is toggled. With null, the
        /// channels are turned off and on as for true.
        /// </summary>
        private async void ExecuteApplySettings()
        {
            if (IsApplyingInProcess)
            {
                return;
            }


            IsApplyingInProcess = true;

            // Marks that the channels were turned off by this method and still need to be turned
            // back on if something fails.
            var channelsDisabled = false;

            try
            {
                // A snapshot, so the decision to turn the channels back on does not follow later
                // edits to IsEnabled.
                var channelIsEnabled = IsEnabled;

                if (channelIsEnabled != false)
                {
                    channelsDisabled = true;

                    CommonSettings.DisableChannels();
                }


                // One 16-second limit covers both child applies together, not each apply
                // separately.
                using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(16)))
                using (var combined =
                    CancellationTokenSource.CreateLinkedTokenSource(
                        _lifetime.Token,
                        timeout.Token))
                {
                    if (ConnectionPointSettingsViewModel is not null)
                    {
                        await ConnectionPointSettingsViewModel.ExecuteApplySettingAsync(combined.Token);
                    }

                    if (ManualSettingsViewModel is not null)
                    {
                        await ManualSettingsViewModel.ExecuteApplySettingAsync(combined.Token);
                    }
                }

                if (channelIsEnabled != false)
                {
                    // Only the lifetime token applies here; closing during this wait ends in the
                    // cancellation handler, and the finally block then skips re-enabling.
                    await Task.Delay(TimeSpan.FromSeconds(3), _lifetime.Token);

                    // Cleared before enabling, so if EnableChannels throws here the finally block
                    // does not try a second time.
                    channelsDisabled = false;

                    CommonSettings.EnableChannels();
                }
            }
            catch (OperationCanceledException)
            {
                MessageQueue.Enqueue($"{Localization.SetSettingError}: {Localization.ServerTimeoutError}");
            }
            catch (TimeoutException)
            {
                MessageQueue.Enqueue($"{Localization.SetSettingError}: {Localization.ServerTimeoutError}");
            }
            catch (AggregateException innerExceptions)
            {
                // Each inner failure is shown as its own message.
                foreach (var exception in innerExceptions.InnerExceptions)
                {
                    MessageQueue.Enqueue($"{Localization.SetSettingError}: {exception.Message}");
                }
            }
            catch (Exception exception)
            {
                MessageQueue.Enqueue($"{Localization.SetSettingError}: {exception.Message}");
            }
            finally
            {
                // A failed apply still turns the channels back on, unless the view was closed.
                if (channelsDisabled && !_lifetime.IsCancellationRequested)
                {
                    try
                    {
                        CommonSettings.EnableChannels();
                    }
                    catch (Exception exception)
                    {
                        MessageQueue.Enqueue($"{Localization.SetSettingError}: {exception.Message}");
                    }
                }

                IsApplyingInProcess = false;
            }
        }

        /// <summary>
        /// Requires both children to exist. Only missing clipboard text is checked here; the text
        /// is handed to the helpers as it is.
        /// </summary>
        private void ExecuteImportSettings()
        {
            string? json = Clipboard.GetData(DataFormats.Text)?.ToString();
            if (json == null)
            {
                MessageQueue.Enqueue("Буфер обмена содержит неверный формат");
                return;
            }


            // The connection-point helper writes into the child's model, while the manual helper
            // writes into the manual view model itself.
            ConverterSettingsHelper.ApplyOnvifConnectionPointSettings(json, ConnectionPointSettingsViewModel.Model);
            ConverterSettingsHelper.ApplyChannelManualSettings(json, ManualSettingsViewModel);

            // Writes made straight into the targets raise no bindings, so every property is
            // re-announced for the view to read the imported values.
            ConnectionPointSettingsViewModel.RaiseAllPropertiesChanged();
            ManualSettingsViewModel.RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Rebuilds both children and then recomputes the flags, because the connection-point
        /// refresh computed them while the previous manual child was still in place.
        /// </summary>
        private void ExecuteRefresh()
        {
            RefreshConnectionPointSettingsViewModel();

            RefreshManualViewModel();

            CheckHasUnsavedChanges();

            CheckHasExternalChanges();
        }
        #endregion
    }
}
