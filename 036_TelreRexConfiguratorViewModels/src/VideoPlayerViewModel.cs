/*
 * Plays one video channel's live stream into a bound BitmapSource, acting as the render target of
 * the VideoPlayer it creates, and optionally runs that channel's audio alongside. InitializeAsync
 * starts the player if the channel is enabled, and OnPropertyChanged then reacts to enable
 * toggles, audio toggles, size changes, substream switches and signal loss. The current player
 * lives in _player and is swapped with Interlocked operations, so StartPlayer publishes a player
 * only after it has started and StopPlayer disposes it only once. Audio runs on a separate task
 * whose cancellation source is kept in _audioPipelineLifeTime. CloseAsync sets _isClosing before
 * stopping, so a start still in progress stops itself when it completes.
 */
#nullable enable
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using Catel.Services;
using Catel;
using MaterialDesignThemes.Wpf;
using TelreRex.Play;
using TelreRex.Play.Audio;
using TelreRex.Play.Libav;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Configurator.SDK.Helpers;

namespace TelreRex.Configurator.ViewModels
{
    public partial class VideoPlayerViewModel : ViewModelBase, IRenderTarget<BitmapSource>, IFullscreenVideoViewModel
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly IFullscreenVideoService _fullscreenVideoService;
        private readonly IViewModelFactory _viewModelFactory;
        /// <summary>
        /// Published by StartPlayer only after StartAsync succeeds and cleared by StopPlayer;
        /// callers copy it to a local first because another thread can replace it at any time.
        /// </summary>
        private VideoPlayer? _player;
        private readonly IVideoMessageSourceReporter _reporter;
        /// <summary>
        /// Cancellation source of the running audio pipeline, or null when none runs; cancelling it
        /// disposes the pipeline and ends its task.
        /// </summary>
        private CancellationTokenSource? _audioPipelineLifeTime;
        /// <summary>
        /// Volatile because StartPlayer reads it after an await with ConfigureAwait(false), which
        /// may resume on a thread-pool thread rather than the one that ran CloseAsync.
        /// </summary>
        private volatile bool _isClosing;

        #region VideoChannelViewModel
        /// <summary>
        /// Gets or sets the Channel value.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public IVideoChannel Channel
        {
            get { return GetValue<IVideoChannel>(ChannelProperty); }
            private set { SetValue(ChannelProperty, value); }
        }

        /// <summary>
        /// Gets the IsChannelEnabled value.
        /// </summary>
        [ViewModelToModel(nameof(Channel), "IsEnabled", Mode = ViewModelToModelMode.OneWay)]
        public bool IsChannelEnabled
        {
            get { return GetValue<bool>(IsChannelEnabledProperty); }
        }

        /// <summary>
        /// Gets the basic IsAdam value.
        /// </summary>
        [ViewModelToModel(nameof(Channel), "IsAdam", Mode = ViewModelToModelMode.OneWay)]
        public bool IsAdam
        {
            get { return GetValue<bool>(IsAdamProperty); }
        }

        /// <summary>
        /// Gets the IsSignalLost value.
        /// </summary>
        [ViewModelToModel(nameof(Channel), "IsSignalLost", Mode = ViewModelToModelMode.OneWay)]
        public bool IsSignalLost
        {
            get { return GetValue<bool>(IsSignalLostProperty); }
        }
        #endregion

        #region Preview
        /// <summary>
        /// Size of the displayed image; each change is turned into DesiredFrameSize in
        /// OnPropertyChanged.
        /// </summary>
        public Size CurrentImageSize
        {
            get => GetValue<Size>(CurrentImageSizeProperty);
            set => SetValue(CurrentImageSizeProperty, value);
        }

        public bool IsUsingDeeperColor { get; } = true;

        public bool IsSubstreamDesired { get; } = true;

        public BitmapSource? Image
        {
            get => GetValue<BitmapSource>(ImageProperty);
            private set => SetValue(ImageProperty, value);
        }

        public ImageTransformationType ImageRotation
        {
            get => GetValue<ImageTransformationType>(ImageRotationProperty);
            set => SetValue(ImageRotationProperty, value);
        }

        public bool IsPaused
        {
            get => GetValue<bool>(IsPausedProperty);
            private set => SetValue(IsPausedProperty, value);
        }
    
        public bool UseSubstream
        {
            get => GetValue<bool>(UseSubstreamProperty);
            set => SetValue(UseSubstreamProperty, value);
        }

        public FrameRateMode FrameRateMode { get; } = AllFramesMode.Mode;
    
        /// <summary>
        /// Yields 0 when no player exists, so bindings stay valid while stopped.
        /// </summary>
        public int QueueCount => _player?.VideoMessagesSource.QueueCount ?? 0;
    
        public TimeSpan QueueDuration => _player?.VideoMessagesSource.QueueDuration ?? TimeSpan.Zero;

        public bool VideoPlayerExists => _player is not null;
    
        public IPtzViewChooser PtzViewChooser
        {
            get => GetValue<IPtzViewChooser>(PtzViewChooserProperty);
            set => SetValue(PtzViewChooserProperty, value);
        }

        public bool HasAlarm
        {
            get => GetValue<bool>(HasAlarmProperty);
            private set => SetValue(HasAlarmProperty, value);
        }

        /// <summary>
        /// Stays 200 by 200 until the first CurrentImageSize change replaces it.
        /// </summary>
        public System.Drawing.Size DesiredFrameSize { get; private set; } = new(200, 200);
        #endregion

        #region UX
        public bool IsAudioPlaying
        {
            get => GetValue<bool>(IsAudioPlayingProperty);
            set => SetValue(IsAudioPlayingProperty, value);
        }

        public bool ShowPlaybackControl
        {
            get => GetValue<bool>(ShowPlaybackControlProperty);
            set => SetValue(ShowPlaybackControlProperty, value);
        }

        public bool ShowAlarm
        {
            get => GetValue<bool>(ShowAlarmProperty);
            set => SetValue(ShowAlarmProperty, value);
        }
    
        public bool IsPlayerStarted
        {
            get => GetValue<bool>(IsPlayerStartedProperty);
            private set => SetValue(IsPlayerStartedProperty, value);
        }

        public System.Drawing.Size OriginalSize
        {
            get => GetValue<System.Drawing.Size>(OriginalSizeProperty);
            private set => SetValue(OriginalSizeProperty, value);
        }

        public bool SubStreamHasStatistics
        {
            get => GetValue<bool>(SubStreamHasStatisticsProperty);
            set => SetValue(SubStreamHasStatisticsProperty, value);
        }

        /// <summary>
        /// Reads the shared fullscreen service, so it reports any open fullscreen view, not just
        /// one showing this instance.
        /// </summary>
        public bool IsFullscreenOpen => _fullscreenVideoService.IsFullscreenOpen;

        public SnackbarMessageQueue MessageQueue { get; }
        #endregion

        #region Commands
        public Command PauseCommand { get; }

        public Command RequestOneFrameCommand { get; }

        public Command SwitchFullscreenCommand { get; }
        #endregion

        #region Ctor
        public VideoPlayerViewModel(IVideoChannel channel, IDispatcherService dispatcherService,
            IFullscreenVideoService fullscreenVideoService, IViewModelFactory viewModelFactory)
        {
            // All dependencies are checked eagerly, so a misconfigured resolver fails here rather
            // than on first use.
            _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            _fullscreenVideoService = fullscreenVideoService ?? throw new ArgumentNullException(nameof(fullscreenVideoService));
            _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

            MessageQueue = new SnackbarMessageQueue();
            // The reporter passed to every StartAsync call routes its messages through
            // ShowReporterMessage.
            _reporter = new FrameRenderingReporter(ShowReporterMessage, false);
            Channel = channel ?? throw new ArgumentNullException(nameof(channel));
            PauseCommand = new Command(ExecutePauseCommand);
            RequestOneFrameCommand = new Command(ExecuteGetFrameCommand);
            // The fullscreen command has a CanExecute check; the pause and frame commands are
            // always executable.
            SwitchFullscreenCommand = new Command(ExecuteSwitchFullscreenCommand, CanExecuteSwitchFullscreenCommand);
        }
        #endregion

        #region Methods
        protected override Task InitializeAsync()
        {
            // A disabled channel starts no player here; a later change to IsChannelEnabled starts
            // it through OnPropertyChanged.
            if (IsChannelEnabled)
            {
                StartPlayer();
            }

            return base.InitializeAsync();
        }

        protected override Task CloseAsync()
        {
            // Set first so a StartPlayer that is still awaiting StartAsync sees it and stops the
            // player it just stored.
            _isClosing = true;
            // Turning audio off raises a property change, which runs StopAudio through
            // OnPropertyChanged before the player is stopped.
            IsAudioPlaying = false;
            StopPlayer();
            MessageQueue.Dispose();
            // Make sure any code from base.CloseAsync is executed at the end
            return base.CloseAsync();
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(IsChannelEnabled):
                {
                    // Changes arriving before initialization are ignored because InitializeAsync
                    // checks IsChannelEnabled itself.
                    if (IsInitialized)
                    {
                        if (IsChannelEnabled)
                        {
                            StartPlayer();
                        }
                        else
                        {
                            StopPlayer();
                            IsAudioPlaying = false;
                        }
                        ChannelEnableChanged?.Invoke(this, EventArgs.Empty);
                    }

                    break;
                }
                case nameof(IsPlayerStarted):
                case nameof(IsAudioPlaying):
                {
                    // Both properties feed one decision: for example, IsAudioPlaying set to true
                    // while no player runs calls StopAudio, and when IsPlayerStarted later becomes
                    // true the same case calls StartAudio.
                    if (IsAudioPlaying && IsPlayerStarted)
                    {
                        StartAudio();
                    }
                    else
                    {
                        StopAudio();
                    }

                    break;
                }
                case nameof(CurrentImageSize):
                {
                    // Converts the WPF size to a drawing size and raises RenderParamsChanged so
                    // listeners can pick up the new desired frame size.
                    DesiredFrameSize = CurrentImageSize.ToDrawingSize();
                    RenderParamsChanged?.Invoke(this, EventArgs.Empty);
                    break;
                }
                case nameof(UseSubstream):
                {
                    // Copied to a local because StopPlayer on another thread may null the field
                    // between the check and the assignment.
                    var player = _player;
                    if (player is not null)
                    {
                        player.UseSubstream = UseSubstream;
                    }

                    break;
                }
                case nameof(IsSignalLost):
                {
                    // Clears the last frame so a stale picture is not shown while the signal is
                    // gone.
                    if (IsSignalLost)
                    {
                        Image = null;
                    }

                    break;
                }
            }
            base.OnPropertyChanged(args);
        }

        public async void StartPlayer()
        {
            // Channels with IsAdam set get no player at all, so IsPlayerStarted stays false for
            // them.
            if (Channel.IsAdam)
            {
                return;
            }

            var videoMessagesSource = Channel.CreateVideoMessagesSource();
            var dependencyResolver = this.GetDependencyResolver();
            // The view model passes itself as the render target, so decoded frames arrive in
            // Update; a paused view model starts in on-demand mode.
            var player = new VideoPlayer(videoMessagesSource, this,
                dependencyResolver.Resolve<IFrameRenderer<BitmapSource>>(),
                dependencyResolver.Resolve<IDecoderService<Bgra>>())
            {
                UseSubstream = UseSubstream,
                VideoStreamMode = IsPaused
                    ? VideoStreamMode.OnUserDemand
                    : VideoStreamMode.AllFrames
            };
            // Store a fully initialized player here!
            if (!await player.StartAsync(_reporter).ConfigureAwait(false))
            {
                // A player that failed to start is disposed and never stored, so _player only ever
                // holds a started player.
                player.Dispose();
                return;
            }

            // Subscribed before publishing, so a disconnect after the player becomes visible
            // already triggers a restart.
            player.Disconnected += PlayerOnDisconnected;

            // Only the first player stored wins; if another start already stored one, this new
            // player is disposed.
            if (Interlocked.CompareExchange(ref _player, player, null) is not null)
            {
                player.Dispose();
            }

            // A close or disable that ran during StartAsync found no player to stop.
            if (_isClosing || !IsChannelEnabled)
            {
                StopPlayer();
                return;
            }

            // In on-demand mode nothing is drawn until a frame is requested, so one frame is
            // fetched to show a still picture right away.
            if (player.VideoStreamMode == VideoStreamMode.OnUserDemand)
            {
                player.RequestOneFrame();
            }

            IsPlayerStarted = true;
            PlayerStarted?.Invoke(this, EventArgs.Empty);
        }

        public void StopPlayer()
        {
            // Exchange hands the player to exactly one caller, so concurrent stops never dispose
            // it twice.
            var player = Interlocked.Exchange(ref _player, null);

            if (player is null)
            {
                return;
            }

            // Unsubscribed before disposal so the restart handler is not left attached to a
            // disposed player.
            player.Disconnected -= PlayerOnDisconnected;
            player.Dispose();
            Image = null;
            IsPlayerStarted = false;
            PlayerStopped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Restarts by building a fresh player from a new message source rather than reusing the
        /// disconnected one.
        /// </summary>
        private void PlayerOnDisconnected(object? sender, EventArgs _)
        {
            StopPlayer();
            StartPlayer();
        }

        private void ExecutePauseCommand()
        {
            // Only the flag changes when no player exists; the next StartPlayer reads IsPaused to
            // pick its stream mode.
            IsPaused = !IsPaused;
            var player = _player;
            if (player is not null)
            {
                player.VideoStreamMode = IsPaused ? VideoStreamMode.OnUserDemand : VideoStreamMode.AllFrames;
            }
        }

        private void ExecuteGetFrameCommand()
        {
            var player = _player;
            // Single frames are requested only while paused; in all-frames mode the command does
            // nothing.
            if (player?.VideoStreamMode == VideoStreamMode.OnUserDemand)
            {
                player.RequestOneFrame();
            }
        }

        private void ExecuteSwitchFullscreenCommand()
        {
            if (_fullscreenVideoService.IsFullscreenOpen)
            {
                _fullscreenVideoService.CloseFullscreen();
            }
            else
            {
                _fullscreenVideoService.ShowFullscreen(this);
            }
        }

        private bool CanExecuteSwitchFullscreenCommand()
        {
            // Stays executable while fullscreen is open so it can always be closed, even for a
            // disabled channel.
            return _fullscreenVideoService.IsFullscreenOpen || IsChannelEnabled;
        }
        #endregion

        public IFullscreenVideoViewModel Clone()
        {
            // Builds a separate instance for the same channel through the factory, so the
            // fullscreen view runs its own player.
            var viewModel = _viewModelFactory.CreateViewModel<VideoPlayerViewModel>(Channel);
            // Copies display and audio settings only; pause state, image size and the current
            // frame start fresh in the clone.
            viewModel.ShowPlaybackControl = ShowPlaybackControl;
            viewModel.ShowAlarm = ShowAlarm;
            viewModel.UseSubstream = UseSubstream;
            viewModel.IsAudioPlaying = IsAudioPlaying;
            viewModel.ImageRotation = ImageRotation;
            viewModel.SubStreamHasStatistics = SubStreamHasStatistics;
            viewModel.PtzViewChooser = PtzViewChooser;
            return viewModel;
        }

        #region Events
        public event EventHandler? UpdateStarted;
        public event EventHandler? UpdateEnded;
        public event EventHandler? PlayerStarted;
        public event EventHandler? PlayerStopped;
        public event EventHandler? ChannelEnableChanged;
        public event EventHandler<ErrorOnStartAudioEventArgs>? ErrorOnStartAudio;
        #endregion

        /// <summary>
        /// Raised whenever CurrentImageSize changes, after DesiredFrameSize has been updated.
        /// </summary>
        public event EventHandler? RenderParamsChanged;

        public bool OptimizePerformance { get; }

        public bool IsKeyFramesDesired { get; }

        public RotationMode RotationMode => RotationMode.Rotate0;
    
        public void BeforeRender(System.Drawing.Size frameSize)
        {
            /* nop */
        }

        /// <summary>
        /// Called with each rendered frame; the frame is bracketed by UpdateStarted and UpdateEnded
        /// so listeners can group the property changes it causes.
        /// </summary>
        public void Update(FrameRenderingData<BitmapSource> data)
        {
            UpdateStarted?.Invoke(this, EventArgs.Empty);
            Image = data.Image;
            OriginalSize = data.OriginalImageSize;
            // Alarm state is taken only from key frames; other frames keep the previous HasAlarm
            // value.
            if (data.IsKeyFrame)
            {
                HasAlarm = data.HasAlarm;
            }
            UpdateEnded?.Invoke(this, EventArgs.Empty);
        }

        public void CheckFrameIsActualFor(DateTime position)
        {
        }

#region Audio methods
        private void StartAudio()
        {
            // Any running pipeline is cancelled first, so at most one pipeline is meant to run per
            // view model.
            _audioPipelineLifeTime?.Cancel();
            Task.Factory.StartNew(async () =>
            {
                CancellationTokenSource? ownLifeTime = null;
                try
                {
                    // The source is stored both in the field, for StopAudio, and in ownLifeTime,
                    // for the finally block; the using disposes it when the task ends.
                    using var lifeTime = ownLifeTime = _audioPipelineLifeTime = new CancellationTokenSource();
                    using var audioProvider = await Channel.SubscribeToAudioAsync(_audioPipelineLifeTime.Token);
                    var pipeline = new RealtimeAudioPipeline(audioProvider, new SmartAudioDecoderAdapter());
                    using var registration =
                        _audioPipelineLifeTime.Token.Register(pipeline.Dispose);
                    await pipeline.ExecuteSoundHandleAsync(OnAudioDecoded);
                }
                catch(AudioDecoderException ex)
                {
                    switch(ex.Error)
                    {
                        // An error marked None is swallowed without raising ErrorOnStartAudio.
                        case AudioDecoderException.AudioError.None:
                            break;
                        case AudioDecoderException.AudioError.DecoderError:
                            var args = new ErrorOnStartAudioEventArgs(Localization.AudioDecodeError);
                            ErrorOnStartAudio?.Invoke(this, args);
                            break;
                        case AudioDecoderException.AudioError.NoDevice:
                            var noDeviceArgs = new ErrorOnStartAudioEventArgs(Localization.NoAudioDevice);
                            ErrorOnStartAudio?.Invoke(this, noDeviceArgs);
                            break;
                        // Unknown error kinds are rethrown inside the task, so no event is raised
                        // for them.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (OperationCanceledException)
                {
                    // nop
                }
                catch (Exception ex)
                {
                    // Any other failure is reported with the exception text inserted into the
                    // localized message format.
                    var args = new ErrorOnStartAudioEventArgs(string.Format(Localization.AudioErrorMessage, ex.Message));
                    ErrorOnStartAudio?.Invoke(this, args);
                }
                finally
                {
                    // Clears the field only if it still holds this pipeline's source, so a newer
                    // pipeline stays reachable for StopAudio.
                    Interlocked.CompareExchange(ref _audioPipelineLifeTime, null, ownLifeTime);
                }
            });
        }

        private void StopAudio()
        {
            // Only signals cancellation; the running task's finally block clears the field.
            _audioPipelineLifeTime?.Cancel();
        }

        private void OnAudioDecoded(IAudioMessage packet, byte[] samples)
        {
        }
#endregion

        /// <summary>
        /// Catel property registrations that back every GetValue and SetValue call above;
        /// ImageProperty uses the null-forgiving operator because Image is nullable.
        /// </summary>
        public static readonly PropertyData ChannelProperty = RegisterProperty<VideoPlayerViewModel, IVideoChannel>(x => x.Channel);
        public static readonly PropertyData IsChannelEnabledProperty = RegisterProperty<VideoPlayerViewModel, bool>(x => x.IsChannelEnabled);
        public static readonly PropertyData IsAdamProperty = RegisterProperty<VideoPlayerViewModel, bool>(x => x.IsAdam);
        public static readonly PropertyData IsSignalLostProperty = RegisterProperty<VideoPlayerViewModel, bool>(x => x.IsSignalLost);
        public static readonly PropertyData CurrentImageSizeProperty = RegisterProperty<VideoPlayerViewModel, Size>(x => x.CurrentImageSize);
        public static readonly PropertyData ImageProperty = RegisterProperty<VideoPlayerViewModel, BitmapSource>(x => x.Image!);
        public static readonly PropertyData ImageRotationProperty = RegisterProperty<VideoPlayerViewModel, ImageTransformationType>(x => x.ImageRotation);
        public static readonly PropertyData IsPausedProperty = RegisterProperty<VideoPlayerViewModel, bool>(x => x.IsPaused);
        public static readonly PropertyData UseSubstreamProperty = RegisterProperty<VideoPlayerViewModel, bool>(x => x.UseSubstream);
        public static readonly PropertyData PtzViewChooserProperty = RegisterProperty<VideoPlayerViewModel, IPtzViewChooser>(x => x.PtzViewChooser);
        public static readonly PropertyData HasAlarmProperty = RegisterProperty<VideoPlayerViewModel, bool>(x => x.HasAlarm);
        public static readonly PropertyData IsAudioPlayingProperty = RegisterProperty<VideoPlayerViewModel, bool>(x => x.IsAudioPlaying);
        public static readonly PropertyData ShowPlaybackControlProperty = RegisterProperty<VideoPlayerViewModel, bool>(x => x.ShowPlaybackControl);
        public static readonly PropertyData ShowAlarmProperty = RegisterProperty<VideoPlayerViewModel, bool>(x => x.ShowAlarm);
        public static readonly PropertyData IsPlayerStartedProperty = RegisterProperty<VideoPlayerViewModel, bool>(x => x.IsPlayerStarted);
        public static readonly PropertyData OriginalSizeProperty = RegisterProperty<VideoPlayerViewModel, System.Drawing.Size>(x => x.OriginalSize);
        public static readonly PropertyData SubStreamHasStatisticsProperty = RegisterProperty<VideoPlayerViewModel, bool>(x => x.SubStreamHasStatistics);
    }
}
