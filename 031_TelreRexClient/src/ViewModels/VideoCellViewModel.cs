/*
 * View model for one live video cell. It ties a real-time player to the cell, runs the PTZ control
 * popup, records audio from channels that transmit it, shows a recording-state badge from the
 * channel's schedules, and draws analytics overlays on each rendered frame. SetPlayer attaches a
 * RealTimePlayer, sets its channel and watches one shared ErrorsContainer. Player errors, PTZ
 * start failures and audio recording failures all land in that container. OnPropertyChanged reacts
 * to several properties: the popup flag opens or closes a PTZ session, a channel change rebuilds
 * the recording-mode manager, window deactivation closes the popup, and a CanRecord change ends
 * recording. CloseAsync removes every subscription made here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using TelreRex.Client.Controls;
using TelreRex.Client.GamePad;
using TelreRex.Client.Models;
using TelreRex.Client.Models.AudioRecording;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Client.ViewModels.Surveillance;
using TelreRex.Play.Rendering;
using TelreRex.UICommon;
using Catel.Data;
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Модели представлений ячейки видеоканала.
    /// </summary>
    public sealed class VideoCellViewModel : VideoCellBaseViewModel
    {
        /// <summary>
        /// PtzControlsViewModel holds the child view model built in StartPtzSession and is reset to
        /// null in StopPtzSession. Setting PtzPopupOpened is what triggers either path, through
        /// OnPropertyChanged.
        /// </summary>
        public static readonly PropertyData PtzControlsViewModelProperty = RegisterProperty<VideoCellViewModel, PtzPlaceHolderViewModel>(x => x.PtzControlsViewModel);
        public static readonly PropertyData PtzPopupOpenedProperty = RegisterProperty<VideoCellViewModel, bool>(x => x.PtzPopupOpened);

        /// <summary>
        /// IsRecordingAudio is written only by this class. CanRecord is filled one-way from the
        /// AudioRecordingService model through its ViewModelToModel attribute.
        /// </summary>
        public static readonly PropertyData IsRecordingAudioProperty = RegisterProperty<VideoCellViewModel, bool>(x => x.IsRecordingAudio);
        public static readonly PropertyData CanRecordProperty = RegisterProperty<VideoCellViewModel, bool>(x => x.CanRecord);
        public static readonly PropertyData AudioRecordingServiceProperty = RegisterProperty<VideoCellViewModel, IAudioRecordingService>(x => x.AudioRecordingService);

        public static readonly PropertyData VideoOptionsOpenedProperty = RegisterProperty<VideoCellViewModel, bool>(x => x.VideoOptionsOpened);

        /// <summary>
        /// All three title flags default to true until the TitleOptions model pushes its own values
        /// one-way.
        /// </summary>
        public static readonly PropertyData RTVisibleTimeProperty = RegisterProperty<VideoCellViewModel, bool>(x => x.RTVisibleTime, true);
        public static readonly PropertyData RTVisibleDateProperty = RegisterProperty<VideoCellViewModel, bool>(x => x.RTVisibleDate, true);
        public static readonly PropertyData RTVisibleChannelProperty = RegisterProperty<VideoCellViewModel, bool>(x => x.RTVisibleChannel, true);

        public static readonly PropertyData IsFreezedProperty = RegisterProperty<VideoCellViewModel, bool>(x => x.IsFreezed);

        /// <summary>
        /// Starts as its own NoRecState instance. SetChannelRecState later replaces it with one of
        /// the three cached state objects declared below.
        /// </summary>
        public static readonly PropertyData RecStateStateProperty = RegisterProperty<VideoCellViewModel, IRecState>(x => x.RecState, new NoRecState());

        /// <summary>
        /// Tracks at most one PTZ session start error in the shared container.
        /// AddStartPtzSessionError overwrites the stored descriptor, so StartPtzSession clears the
        /// previous one before each attempt.
        /// </summary>
        class PtzErrorsHolder : ErrorsHolderBase
        {
            private IErrorDescriptor _startPtzSessionError;

            public PtzErrorsHolder(ErrorsContainer internalContainer) : base(internalContainer)
            {
            }

            public void ClearStartPtzSessionError()
            {
                // The field is passed by ref so the base helper works on the field itself rather
                // than on a copy of its value.
                RemoveError(ref _startPtzSessionError);
            }

            public void AddStartPtzSessionError(Exception ex)
            {
                _startPtzSessionError = AddError(ex);
            }
        }

        /// <summary>
        /// Tracks two audio errors: a failure to start a session and a failure reported while
        /// recording. Each exception message is wrapped in an AudioRecordingErrorDescriptor and
        /// added directly to the shared container. Both errors are cleared together, either after a
        /// 4-second delay or at once by Reset.
        /// </summary>
        class AudioRecordingErrorsHolder : ErrorsHolderBase, IDisposable
        {
            /// <summary>
            /// Built lazily on the first ClearErrorsAfterTime call and reused afterwards. Reset and
            /// Dispose both dispose it.
            /// </summary>
            private DelayedAction _clearErrorsAction;

            private IErrorDescriptor _startRecordingSessionError;
            private IErrorDescriptor _unknownRecordingSessionError;

            public AudioRecordingErrorsHolder(ErrorsContainer internalContainer) : base(internalContainer)
            {
            }

            public void Dispose()
            {
                _clearErrorsAction?.Dispose();
            }

            public void AddStartRecordingSessionError(Exception ex)
            {
                _startRecordingSessionError = InternalContainer.AddError(new AudioRecordingErrorDescriptor(ex.Message));
            }

            public void AddUnknownRecordingSessionError(Exception ex)
            {
                _unknownRecordingSessionError = InternalContainer.AddError(new AudioRecordingErrorDescriptor(ex.Message));
            }

            public void Reset()
            {
                // The delayed action is disposed and nulled before the immediate clear, so the
                // next ClearErrorsAfterTime builds a fresh one.
                _clearErrorsAction?.Dispose();
                _clearErrorsAction = null;
                ClearErrorsImmediately();
            }

            /// <summary>
            /// Each call invokes the same DelayedAction, which has ClearErrorsImmediately as its
            /// callback and a 4-second delay.
            /// </summary>
            public void ClearErrorsAfterTime()
            {
                if (_clearErrorsAction == null)
                {
                    _clearErrorsAction =
                        new DelayedAction(ClearErrorsImmediately, TimeSpan.FromSeconds(4));
                }
                _clearErrorsAction.Invoke();
            }

            private void ClearErrorsImmediately()
            {
                RemoveError(ref _startRecordingSessionError);
                RemoveError(ref _unknownRecordingSessionError);
            }
        }

        /// <summary>
        /// The key-frames choice depends on whether the cell is expanded and whether the PTZ popup
        /// is open. Without a FrameRateMode it is always false.
        /// </summary>
        public override bool IsKeyFramesDesired => FrameRateMode?.IsKeyFrames(IsExpanded, PtzPopupOpened) ?? false;

        /// <summary>
        /// Cached state objects that SetChannelRecState assigns to RecState, so no new state object
        /// is built on each schedule event.
        /// </summary>
        private NoRecState NoRecState { get; } = new NoRecState();
        private MotionRecState MotionRecState { get; } = new MotionRecState();
        private ConstantRecState ConstantRecState { get; } = new ConstantRecState();

        /// <summary>
        /// One container shared by the PTZ holder, the audio holder and player errors. SetPlayer
        /// passes it to Watch.
        /// </summary>
        private readonly ErrorsContainer _errorsContainer;
        private readonly PtzErrorsHolder _ptzErrorsHolder;
        /// <summary>
        /// _serverState and _lastServerError are cached by CheckServerState and read by
        /// GetDetailedState.
        /// </summary>
        private ServerState _serverState;
        private IErrorDescriptor _lastServerError;

        /// <summary>
        /// Replaced on each change to a server channel. Its three events all lead to
        /// SetChannelRecState.
        /// </summary>
        private IChannelRecordingModeManager _channelRecordingModeManager;

        /// <summary>
        /// Non-null only while an audio recording is running. StopAudioRecording disposes it and
        /// sets it to null.
        /// </summary>
        private RecordProcess _recordProcess;

        private readonly AudioRecordingErrorsHolder _audioRecordingErrorsHolder;

        private IVideoCellAnalyticsModulesService AnalyticsModulesService { get; }

        /// <summary>
        /// Each dependency stored here is checked and raises ArgumentNullException when null.
        /// CameraAnalyticsOverlay is created only when the cell allows it, so every use of it goes
        /// through ?. to handle null. The hot-key and analytics-module subscriptions made here are
        /// removed in CloseAsync.
        /// </summary>
        public VideoCellViewModel(VideoCell videoCell, IAppOptions appOptions, ITitleOptions titleOptions,
            IVideoOptions videoOptions, IViewModelFactory viewModelFactory, IChannelsProvider channelsProvider,
            IBackgroundTaskProvider backgroundTaskProvider, IGamePadService gamePadService, IHotKeysCommandsProvider hotKeysCommandsProvider,
            IAnalyticsLinkService analyticsLinkService, IAnalyticsDetectorTypeFactory analyticsDetectorTypeFactory,
            IAudioRecordingService audioRecordingService, IVideoCellAnalyticsModulesService analyticsModulesService,
            IChannelDisplaySettingsService channelDisplaySettingsService, IVideoModesService videoModesService, IServerProvider serverProvider) : 
            base(videoCell, appOptions, titleOptions, videoOptions, viewModelFactory, channelsProvider,
                backgroundTaskProvider, channelDisplaySettingsService, videoModesService)
        {
            ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
            GamePadService = gamePadService ?? throw new ArgumentNullException(nameof(gamePadService));
            HotKeysCommandsProvider = hotKeysCommandsProvider ??
                                      throw new ArgumentNullException(nameof(hotKeysCommandsProvider));
            AudioRecordingService = audioRecordingService ??
                                    throw new ArgumentNullException(nameof(audioRecordingService));

            AnalyticsModulesService = analyticsModulesService ??
                                      throw new ArgumentNullException(nameof(analyticsModulesService));

            AnalyticsOverlay = new AnalyticsOverlay(analyticsLinkService, analyticsDetectorTypeFactory,
                analyticsModulesService, videoCell.ID);
            if (!videoCell.NotCreateCameraOverlay)
            {
                CameraAnalyticsOverlay = new CameraAnalyticsOverlay();
            }

            _errorsContainer = new ErrorsContainer();
            _ptzErrorsHolder = new PtzErrorsHolder(_errorsContainer);
            _audioRecordingErrorsHolder = new AudioRecordingErrorsHolder(_errorsContainer);

            // StopAudioRecordingCommand has no CanExecute, so it is always enabled. The start
            // command is gated by CanStartAudioRecording.
            StartAudioRecordingCommand = new Command(StartAudioRecording, CanStartAudioRecording);
            StopAudioRecordingCommand = new Command(StopAudioRecording);

            HotKeysCommandsProvider.HotKeyPressed += OnHotKeyPressed;
            HotKeysCommandsProvider.HotKeyReleased += OnHotKeyReleased;

            AnalyticsModulesService.AddedModule += AnalyticsModulesServiceOnAddedModule;
            AnalyticsModulesService.RemovedModule += AnalyticsModulesServiceOnRemovedModule;
        }

        /// <inheritdoc/>
        public override void RaiseEventChanging(AnalyticsEvent ev, IReadOnlyList<AnalyticsDetectorSettings> analyticsDetectorClasses)
        {
            ShowEventMessage(ev, analyticsDetectorClasses);
        }

        /// <summary>
        /// The server is found by cropping the cell marker to a server marker. If no server is
        /// found, the state becomes Offline and the stored error becomes null. ServerDetailedState
        /// is computed on read, so its change is raised by hand here.
        /// </summary>
        private void CheckServerState(IServerProvider serverProvider)
        {
            if (serverProvider == null)
                throw new ArgumentNullException(nameof(serverProvider));

            var server = serverProvider.FindServer(Marker.CropToServerMarker());

            _lastServerError = server?.Diagnostic.Errors.LastOrDefault();
            _serverState = server?.ServerState ?? ServerState.Offline;

            RaisePropertyChanged(nameof(ServerDetailedState));
        }

        /// <summary>
        /// Only an Offline server whose last error is an UnauthorizedAccessErrorDescriptor gives
        /// UnauthorizedAccessError. Every other case gives UnknownError: for example, Offline with
        /// another error type, or any state other than Offline.
        /// </summary>
        private ServerDetailedState GetDetailedState()
        {
            if (_serverState == ServerState.Offline)
            {
                if (_lastServerError is UnauthorizedAccessErrorDescriptor)
                {
                    return ServerDetailedState.UnauthorizedAccessError;
                }
            }

            return ServerDetailedState.UnknownError;
        }

        /// <summary>
        /// Module events arrive for every cell, so only events whose CellID matches this cell
        /// change this overlay.
        /// </summary>
        private void AnalyticsModulesServiceOnAddedModule (object sender, AnalyticsModuleEventArgs e)
        {
            if (e.CellID == VideoCell.ID)
            {
                AnalyticsOverlay.ActivateModule(e.Module);
            }
        }

        private void AnalyticsModulesServiceOnRemovedModule(object sender, AnalyticsModuleEventArgs e)
        {
            if (e.CellID == VideoCell.ID)
            {
                AnalyticsOverlay.DeactivateModule(e.Module);
            }
        }
        #region AudioRecording

        public Command StartAudioRecordingCommand { get; }
        public Command StopAudioRecordingCommand { get; }

        [Model(SupportIEditableObject = false)]
        public IAudioRecordingService AudioRecordingService
        {
            get => GetValue<IAudioRecordingService>(AudioRecordingServiceProperty);
            private set => SetValue(AudioRecordingServiceProperty, value);
        }

        /// <summary>
        /// The property pattern is false when Channel is null. Recording also needs an
        /// audio-transmitting channel with signal, CanRecord set by the service, and no recording
        /// already running.
        /// </summary>
        private bool CanStartAudioRecording()
        {
            return Channel is { IsAudioTransmitter: true, IsNoSignal: false } && CanRecord && !IsRecordingAudio;
        }

        private void StartAudioRecording()
        {
            if (!CanStartAudioRecording())
                return;

            // Clears earlier audio errors and any pending timed clear before the new attempt.
            _audioRecordingErrorsHolder.Reset();

            try
            {
                var session = Channel.StartRecordingSession();
                // NotifyError is passed as the callback, so failures during the session become
                // unknown-recording errors in the shared container.
                _recordProcess = new RecordProcess(session, AudioRecordingService, NotifyError);
                IsRecordingAudio = true;
            }
            catch (Exception ex)
            {
                _audioRecordingErrorsHolder.AddStartRecordingSessionError(ex);
                // On failure, StopAudioRecording disposes any process already built, resets the
                // flag and schedules the start error to be cleared after 4 seconds.
                StopAudioRecording();
            }
        }

        #endregion

        /// <summary>
        /// Events whose Source is not this cell's marker are ignored. Otherwise the first detector
        /// class whose module lists the event's runtime type supplies the settings. If none
        /// matches, null is passed to the overlay. analyticsDetectorClasses must be non-null
        /// whenever the marker matches.
        /// </summary>
        public void ShowEventMessage(AnalyticsEvent ev, IReadOnlyList<AnalyticsDetectorSettings> analyticsDetectorClasses)
        {
            if (ev == null)
                throw new ArgumentNullException(nameof(ev));

            if (ev.Source == VideoCell.Marker)
            {
                IDetectorSettings detectorSettings = null;

                foreach (var analyticsDetectorClass in analyticsDetectorClasses)
                {
                    var types = AnalyticsNames.GetAnalyticsEventTypes(analyticsDetectorClass.Module);
                    if (types.Contains(ev.GetType()))
                    {
                        detectorSettings = analyticsDetectorClass.DetectorSettings;
                        break;
                    }
                }

                AnalyticsOverlay.ShowEventMessage(ev, detectorSettings);
            }
        }

        private void NotifyError(Exception exception)
        {
            _audioRecordingErrorsHolder.AddUnknownRecordingSessionError(exception);
        }

        /// <summary>
        /// Also valid when nothing is recording: it then only clears the flag and schedules the
        /// error clear.
        /// </summary>
        private void StopAudioRecording()
        {
            _recordProcess?.Dispose();
            _recordProcess = null;
            IsRecordingAudio = false;
            _audioRecordingErrorsHolder?.ClearErrorsAfterTime();
        }

        private GamePad.IGamePadService GamePadService { get; }
        private IHotKeysCommandsProvider HotKeysCommandsProvider { get; }

        #region PTZ

        [Model(SupportIEditableObject = false)]
        public PtzPlaceHolderViewModel PtzControlsViewModel
        {
            get => GetValue<PtzPlaceHolderViewModel>(PtzControlsViewModelProperty);
            private set => SetValue(PtzControlsViewModelProperty, value);
        }

        public bool PtzPopupOpened
        {
            get => GetValue<bool>(PtzPopupOpenedProperty);
            set => SetValue(PtzPopupOpenedProperty, value);
        }

        public bool IsRecordingAudio
        {
            get => GetValue<bool>(IsRecordingAudioProperty);
            private set => SetValue(IsRecordingAudioProperty, value);
        }

        /// <summary>
        /// CanRecord is read-only here and pushed from the model. Any change to it ends the current
        /// recording in OnPropertyChanged.
        /// </summary>
        [ViewModelToModel("AudioRecordingService", Mode = ViewModelToModelMode.OneWay)]
        public bool CanRecord => GetValue<bool>(CanRecordProperty);

        public bool VideoOptionsOpened
        {
            get => GetValue<bool>(VideoOptionsOpenedProperty);
            set => SetValue(VideoOptionsOpenedProperty, value);
        }

        [ViewModelToModel("TitleOptions", Mode = ViewModelToModelMode.OneWay)]
        public bool RTVisibleTime => GetValue<bool>(RTVisibleTimeProperty);

        [ViewModelToModel("TitleOptions", Mode = ViewModelToModelMode.OneWay)]
        public bool RTVisibleDate => GetValue<bool>(RTVisibleDateProperty);

        [ViewModelToModel("TitleOptions", Mode = ViewModelToModelMode.OneWay)]
        public bool RTVisibleChannel => GetValue<bool>(RTVisibleChannelProperty);

        public bool IsFreezed
        {
            get => GetValue<bool>(IsFreezedProperty);
            set => SetValue(IsFreezedProperty, value);
        }

        public IRecState RecState
        {
            get => GetValue<IRecState>(RecStateStateProperty);
            set => SetValue(RecStateStateProperty, value);
        }

        /// <summary>
        /// Recomputed from the cached server fields on each read. CheckServerState raises its
        /// change notification.
        /// </summary>
        public ServerDetailedState ServerDetailedState
        {
            get => GetDetailedState();
        }


        public AnalyticsOverlay AnalyticsOverlay { get; }
        public CameraAnalyticsOverlay CameraAnalyticsOverlay { get; }

        /// <summary>
        /// Hot keys are ignored while the window is inactive. They reach the PTZ view model only
        /// while a session exists.
        /// </summary>
        private void OnHotKeyPressed(object sender, HotKeyEventArgs e)
        {
            if (!IsWindowActive)
                return;

            PtzControlsViewModel?.OnHotKeyPressed(e);
        }

        private void OnHotKeyReleased(object sender, HotKeyEventArgs e)
        {
            if (!IsWindowActive)
                return;

            PtzControlsViewModel?.OnHotKeyReleased(e);
        }

        /// <summary>
        /// The base handling runs first. Both overlays then draw for the same frame timestamp as
        /// the image just rendered.
        /// </summary>
        protected override void OnFrameRendered(FrameRenderingData<BitmapSource> data)
        {
            base.OnFrameRendered(data);

            AnalyticsOverlay.Draw(data.FrameTimestamp);
            CameraAnalyticsOverlay?.Draw(data.FrameTimestamp);
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);


            switch (e.PropertyName)
            {
                case nameof(PtzPopupOpened):
                    {
                        if (PtzPopupOpened)
                        {
                            StartPtzSession();
                        }
                        else
                        {
                            StopPtzSession();
                        }

                        // Gamepad focus control is allowed only while the popup is closed.
                        // Processing parameters are refreshed because IsKeyFramesDesired depends
                        // on PtzPopupOpened.
                        GamePadService.AllowFocusControl = !PtzPopupOpened;
                        UpdateProcessingParameters();
                        break;
                    }
                case nameof(Channel):
                    {
                        AnalyticsOverlay.SetChannel(Channel);
                        CameraAnalyticsOverlay?.SetChannel(Channel);

                        // The old manager is unhooked and disposed only when the previous channel
                        // was a server channel.
                        if (e.OldValue is IServerChannel && _channelRecordingModeManager != null)
                        {
                            _channelRecordingModeManager.CurrentTimezoneChanged -= ChannelRecordingModeManager_CurrentTimezoneChanged;
                            _channelRecordingModeManager.PermanentRecordingModeChanged -= ChannelRecordingModeManager_PermanentRecordingModeChanged;
                            _channelRecordingModeManager.MotionRecordingModeChanged -= ChannelRecordingModeManager_MotionRecordingModeChanged;

                            _channelRecordingModeManager.Dispose();
                        }

                        // SetChannelRecState runs at once, so RecState matches the new channel's
                        // schedule without waiting for a manager event.
                        if (e.NewValue is IServerChannel serverChannel)
                        {
                            _channelRecordingModeManager = serverChannel.CreateRecordingModeManager(DebugLog);
                            _channelRecordingModeManager.CurrentTimezoneChanged += ChannelRecordingModeManager_CurrentTimezoneChanged;
                            _channelRecordingModeManager.PermanentRecordingModeChanged += ChannelRecordingModeManager_PermanentRecordingModeChanged;
                            _channelRecordingModeManager.MotionRecordingModeChanged += ChannelRecordingModeManager_MotionRecordingModeChanged;
                            SetChannelRecState();
                        }

                        break;
                    }
                case nameof(IsWindowActive):
                    {
                        // Closing the popup here goes through the PtzPopupOpened case, which stops
                        // the PTZ session and restores gamepad focus control.
                        if (!IsWindowActive)
                        {
                            PtzPopupOpened = false;
                        }
                        break;
                    }

                // A change of CanRecord in either direction ends the current recording.
                case nameof(CanRecord):
                    StopAudioRecording();
                    break;
            }
        }

        /// <summary>
        /// All three handlers ignore their event data and recompute the state from the manager.
        /// </summary>
        private void ChannelRecordingModeManager_MotionRecordingModeChanged(object sender, VideoRecordingMode e)
        {
            SetChannelRecState();
        }

        private void ChannelRecordingModeManager_PermanentRecordingModeChanged(object sender, VideoRecordingMode e)
        {
            SetChannelRecState();
        }

        private void ChannelRecordingModeManager_CurrentTimezoneChanged(object sender, int e)
        {
            SetChannelRecState();
        }

        /// <summary>
        /// The permanent mode takes priority. For example, permanent Off with motion On gives
        /// MotionRecState, while permanent On gives ConstantRecState whatever the motion mode is.
        /// Any value other than On counts as off.
        /// </summary>
        private void SetChannelRecState()
        {
            if (_channelRecordingModeManager == null)
                return;

            var permanentRecMode = _channelRecordingModeManager.GetPermanentRecordingModeForCurrentTimezone();
            var motionRecMode = _channelRecordingModeManager.GetMotionRecordingModeForCurrentTimezone();

            if (permanentRecMode == VideoRecordingMode.On)
            {
                RecState = ConstantRecState;
            }
            else
            {
                if (motionRecMode == VideoRecordingMode.On)
                {
                    RecState = MotionRecState;
                }
                else
                {
                    RecState = NoRecState;
                }
            }
        }

        /// <summary>
        /// Closing the popup is always allowed. Opening it requires CanOpenPtzControl.
        /// </summary>
        public void SwitchPtz()
        {
            var value = !PtzPopupOpened;
            if (!value || CanOpenPtzControl())
            {
                PtzPopupOpened = value;
            }
        }


        /// <summary>
        /// Needs a displayed frame image and an enabled channel with signal. The channel must also
        /// have either physical PTZ or virtual PTZ available. The channel's CanControlCamera then
        /// gives the final answer.
        /// </summary>
        private bool CanOpenPtzControl()
        {
            if (CurrentFrame?.Image != null && Channel != null
                && Channel.IsEnabled && !Channel.IsNoSignal)
            {
                if (Channel.IsPtz || IsVirtualPtzAvailable)
                {
                    return Channel.CanControlCamera;
                }
            }

            return false;
        }
        private RealTimePlayer RtPlayer { get; set; }

        /// <summary>
        /// Server state is refreshed on every call, even when the same player is passed again. A
        /// non-null player must be a RealTimePlayer, or the cast throws. This method does not start
        /// the player; Subscribe does that.
        /// </summary>
        public override void SetPlayer(IVideoPlayer player)
        {
            CheckServerState(ServerProvider);

            if (RtPlayer == player)
                return;

            if (Channel != null)
            {
                Unsubscribe();
            }

            if (player == null)
            {
                SetChannel(null);
                RtPlayer = null;
                return;
            }

            RtPlayer = (RealTimePlayer)player;
            SetChannel(RtPlayer.Channel);
            Watch(_errorsContainer);
        }

        /// <summary>
        /// Player errors go into the same container that SetPlayer watches.
        /// </summary>
        private void RtPlayerOnError(object sender, IErrorDescriptor e)
        {
            _errorsContainer.AddError(e);
        }

        /// <summary>
        /// Requires a player to be set, because RtPlayer is used without a null check.
        /// </summary>
        protected override Snapshot<BitmapSource> GetFrameSnapshot()
        {
            return RtPlayer.GetFrameSnapshot();
        }

        /// <summary>
        /// Audio errors are reset, then the player is detached before the base Clear. Detaching
        /// runs Unsubscribe when a channel is set, and that stops any recording.
        /// </summary>
        public override void Clear()
        {
            _audioRecordingErrorsHolder.Reset();
            SetPlayer(null);
            base.Clear();
        }

        /// <summary>
        /// Does nothing without a player. Processing parameters are applied before Start.
        /// IsRequestingAudio is copied once here and then kept in step by Player_PropertyChanged.
        /// </summary>
        protected override void Subscribe()
        {
            if (RtPlayer == null)
                return;

            UpdateProcessingParameters();

            RtPlayer.Start(this, this);

            IsRequestingAudio = RtPlayer.IsRequestingAudio;

            RtPlayer.PropertyChanged += Player_PropertyChanged;
            RtPlayer.Error += RtPlayerOnError;
        }

        /// <summary>
        /// The audio holder's timer is disposed, and hot-key, module and recording-mode
        /// subscriptions are removed. Closing the popup tears down the PTZ session, and Clear then
        /// detaches the player before the base close.
        /// </summary>
        protected override Task CloseAsync()
        {
            _audioRecordingErrorsHolder.Dispose();

            HotKeysCommandsProvider.HotKeyPressed -= OnHotKeyPressed;
            HotKeysCommandsProvider.HotKeyReleased -= OnHotKeyReleased;

            AnalyticsModulesService.AddedModule -= AnalyticsModulesServiceOnAddedModule;
            AnalyticsModulesService.RemovedModule -= AnalyticsModulesServiceOnRemovedModule;

            if (_channelRecordingModeManager != null)
            {
                _channelRecordingModeManager.CurrentTimezoneChanged -= ChannelRecordingModeManager_CurrentTimezoneChanged;
                _channelRecordingModeManager.PermanentRecordingModeChanged -= ChannelRecordingModeManager_PermanentRecordingModeChanged;
                _channelRecordingModeManager.MotionRecordingModeChanged -= ChannelRecordingModeManager_MotionRecordingModeChanged;
                _channelRecordingModeManager.Dispose();
            }

            PtzPopupOpened = false;
            AnalyticsOverlay.Dispose();
            CameraAnalyticsOverlay?.Dispose();
            Clear();
            return base.CloseAsync();
        }

        /// <summary>
        /// Recording stops before the player is unhooked and stopped.
        /// </summary>
        protected override void Unsubscribe()
        {
            StopAudioRecording();

            if (RtPlayer != null)
            {
                RtPlayer.PropertyChanged -= Player_PropertyChanged;
                RtPlayer.Error -= RtPlayerOnError;
                RtPlayer.Stop();
            }
        }

        /// <summary>
        /// Starting audio clears every error in the shared container, including PTZ and audio
        /// recording errors.
        /// </summary>
        protected override void StartAudio()
        {
            RtPlayer?.StartAudio();
            _errorsContainer.ClearErrors();
        }

        protected override void StopAudio()
        {
            RtPlayer?.StopAudio();
        }

        #endregion

        private void Player_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RtPlayer.IsRequestingAudio))
            {
                IsRequestingAudio = RtPlayer.IsRequestingAudio;
            }
        }

        IServerProvider ServerProvider { get; }

        #region PTZ Session

        /// <summary>
        /// The stale start error is cleared first. If creation throws, the error is recorded and no
        /// PTZ view model is created, while PtzPopupOpened stays true.
        /// </summary>
        private void StartPtzSession()
        {
            _ptzErrorsHolder.ClearStartPtzSessionError();

            IPtzSession ptzSession;
            try
            {
                ptzSession = CreatePtzSession();
            }
            catch (Exception ex)
            {
                _ptzErrorsHolder.AddStartPtzSessionError(ex);
                return;
            }

            PtzControlsViewModel = ViewModelFactory.CreateViewModel<PtzPlaceHolderViewModel>(ptzSession);
        }

        /// <summary>
        /// Virtual PTZ takes precedence when available. It is built from the channel marker and the
        /// current digital zoom position. Otherwise a physical session is started with an empty
        /// callback.
        /// </summary>
        private IPtzSession CreatePtzSession()
        {
            if (DigitalZoom.IsVirtualPtzAvailable)
            {
                return new VirtualPtzSession(Channel.Marker, DigitalZoom.CurrentPosition);
            }

            return Channel.StartPtzSession(_ => { });
        }

        /// <summary>
        /// The child view model is destroyed through the Catel helper before the reference is
        /// cleared. Any start error is also removed so it does not outlive the popup.
        /// </summary>
        private void StopPtzSession()
        {
            if (PtzControlsViewModel != null)
            {
                CatelViewModelHelper.Destroy(PtzControlsViewModel);
            }
            PtzControlsViewModel = null;
            _ptzErrorsHolder.ClearStartPtzSessionError();
        }

        #endregion

        /// <summary>
        /// StopDecode and StartDecode suspend and resume the player from the widget side. Both do
        /// nothing when no player is attached.
        /// </summary>
        public void StopDecode()
        {
            RtPlayer?.SuspendFromWidget();
        }

        public void StartDecode()
        {
            RtPlayer?.UnsuspendFromWidget();
        }

        private void DebugLog(string message)
        {

        }
    }
}
