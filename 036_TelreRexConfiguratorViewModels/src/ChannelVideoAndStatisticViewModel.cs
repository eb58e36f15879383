/*
 * A Catel view model behind one video channel's live-view screen. It puts a video player, main and
 * sub stream statistics, sensor data, PTZ controls and the channel's editable common settings
 * together for binding. The constructor builds these from the channel and subscribes to the
 * player's and the state observer's events. OnModelPropertyChanged then reacts to channel and
 * settings changes: it rebuilds or clears statistics, starts or stops the PTZ session, auto-saves
 * settings and reloads them after external edits. Errors from every part go through AddError into
 * the caller's shared list, and CloseAsync undoes the subscriptions and disposals in a fixed
 * order.
 */
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Helpers;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Configurator.ViewModels.ChannelSettings;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.ConfiguratorCore.ViewModels.Configurators.ChannelSettings;
using TelreRex.ptz;
using TelreRex.UICommon;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Configurator;
using TelreRex.Play;
using TelreRex.Play.Libav;

namespace TelreRex.Configurator.ViewModels;
/// <summary>
/// Catel ViewModelBase: the properties backed by GetValue/SetValue raise change notifications, and
/// those marked ViewModelToModel mirror properties of the Channel or CommonSettings models.
/// </summary>
public class ChannelVideoAndStatisticViewModel : ViewModelBase
{
    /// <summary>
    /// Null when the channel is not PTZ, is disabled, or acquisition failed. It is owned here and
    /// disposed only by ClearPtzSession.
    /// </summary>
    private IPTZSession? _ptzSession;
    /// <summary>
    /// Cancelled in CloseAsync, so an auto-save that is still running when the screen closes ends
    /// with OperationCanceledException.
    /// </summary>
    private readonly CancellationTokenSource _lifetime = new();
    private readonly IViewModelFactory _viewModelFactory;
    private readonly IDispatcherService _dispatcherService;
    private readonly ICameraModelDescriptionsService _descriptionsService;
    private readonly ITraceSystem _traceSystem;
    /// <summary>
    /// Built from the channel with _reporter. Its PropertyChanged events replace the statistics
    /// view models.
    /// </summary>
    private readonly VideoChannelStateObserver _stateObserver;
    /// <summary>
    /// Receives AddError as its callback, so rendering problems end up in the same Errors list as
    /// every other failure.
    /// </summary>
    private readonly FrameRenderingReporter _reporter;
    /// <summary>
    /// Created on each PlayerStarted and disposed on PlayerStopped.
    /// </summary>
    private Timer? _statisticTimer;

    public ChannelVideoAndStatisticViewModel(
        ConstructorArgs args,
        IViewModelFactory viewModelFactory,
        ICameraModelDescriptionsService descriptionsService,
        IDispatcherService dispatcherService,
        ITraceSystem traceSystem)
    {
        // Checked before args.Channel is read, so a missing args gives its own exception and not a
        // NullReferenceException.
        if (args is null)
        {
            throw new ArgumentNullException(nameof(args));
        }

        // Channel has to be assigned first, because every later step (observer, settings, player,
        // PTZ) reads it.
        Channel = args.Channel ?? throw new ArgumentNullException(nameof(args.Channel));
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
        _descriptionsService = descriptionsService ?? throw new ArgumentNullException(nameof(descriptionsService));
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
        // The list is owned by the caller; this view model only appends to it.
        Errors = args.Errors ?? throw new ArgumentNullException(nameof(args.Errors));

        // The reporter must exist before the observer, because CreateStatisticObserver takes it as
        // an argument.
        _reporter = new FrameRenderingReporter(AddError, false);
        _stateObserver = Channel.CreateStatisticObserver(_reporter);
        // These are the initial snapshots. StateObserverOnPropertyChanged replaces them when the
        // observer reports new statistics.
        MainStreamStatistics = CameraStatisticsViewModel.Create(_stateObserver.MainStreamStatistics, Channel, _descriptionsService);
        SubStreamStatistics = CameraStatisticsViewModel.Create(_stateObserver.SubStreamStatistics, Channel, _descriptionsService);
        _stateObserver.PropertyChanged += StateObserverOnPropertyChanged;

        IsChannelEnabledChangingCommand = new Command(IsChannelEnabledChangingCommandExecute);

        CommonSettings = Channel.CreateCommonSettings();

        VideoPlayerViewModel = _viewModelFactory.CreateViewModel<VideoPlayerViewModel>(Channel);
        VideoPlayerViewModel.ShowAlarm = true;
        VideoPlayerViewModel.ImageRotation = ImageRotation;
        // This is true only when sub stream statistics exist and have a non-empty picture size.
        // Null statistics make the ?? yield true, so the result is false.
        VideoPlayerViewModel.SubStreamHasStatistics = !(_stateObserver.SubStreamStatistics?.PictureSize.IsEmpty ?? true);
        // Each subscription here is removed in CloseAsync. A new handler added here needs a
        // matching removal there.
        VideoPlayerViewModel.UpdateStarted += VideoPlayerViewModel_UpdateStarted;
        VideoPlayerViewModel.UpdateEnded += VideoPlayerViewModel_UpdateEnded;
        VideoPlayerViewModel.PlayerStarted += VideoPlayerViewModel_PlayerStarted;
        VideoPlayerViewModel.PlayerStopped += VideoPlayerViewModel_PlayerStopped;
        VideoPlayerViewModel.ChannelEnableChanged += VideoPlayerViewModel_ChannelEnableChanged;
        VideoPlayerViewModel.ErrorOnStartAudio += VideoPlayerViewModel_ErrorOnStartAudio;

        SensorDataViewModel = new SensorDataViewModel(Channel.Sensors);

        // This runs last because StartPtzSession assigns PtzViewChooser on VideoPlayerViewModel,
        // which must already exist.
        StartPtzSession();
    }

    /// <summary>
    /// Entries are added only through AddError, which prefixes each one with the current date and
    /// time.
    /// </summary>
    private LimitedObservableCollection<string> Errors { get; }

    /// <summary>
    /// Gets or sets the property value.
    /// </summary>
    public Size CurrentImageSize
    {
        get => GetValue<Size>(CurrentImageSizeProperty);
        set => SetValue(CurrentImageSizeProperty, value);
    }

    /// <summary>
    /// The shown code only ever clears this, on signal loss and when the channel is disabled.
    /// </summary>
    public BitmapSource? Image
    {
        get => GetValue<BitmapSource?>(ImageProperty);
        private set => SetValue(ImageProperty, value);
    }
    public bool HasAlarm
    {
        get => GetValue<bool>(HasAlarmProperty);
        private set => SetValue(HasAlarmProperty, value);
    }

    public CameraStatisticsViewModel? MainStreamStatistics
    {
        get => GetValue<CameraStatisticsViewModel?>(MainStreamStatisticsProperty);
        private set => SetValue(MainStreamStatisticsProperty, value);
    }

    public CameraStatisticsViewModel? SubStreamStatistics
    {
        get => GetValue<CameraStatisticsViewModel?>(SubStreamStatisticsProperty);
        private set => SetValue(SubStreamStatisticsProperty, value);
    }

    /// <summary>
    /// Get mode makes this a read-only copy of Channel.IsEnabled that Catel refreshes from the
    /// model. The view model never writes it back.
    /// </summary>
    [ViewModelToModel(nameof(Channel), nameof(IVideoChannel.IsEnabled), ViewModelToModelMode.Get)]
    public bool IsChannelEnabled => GetValue<bool>(IsChannelEnabledProperty);

    /// <summary>
    /// Swapped only through Interlocked.Exchange, so starting a new countdown and a timer ending
    /// itself cannot both keep a timer alive.
    /// </summary>
    private Timer? _timerForCanSetIsEnabled;

    [ViewModelToModel(nameof(Channel), nameof(IVideoChannel.IsAudioEnabled), ViewModelToModelMode.Get)]
    public bool CanPlayAudio => GetValue<bool>(CanPlayAudioProperty);

    [ViewModelToModel(nameof(Channel), nameof(IVideoChannel.IsSecondStreamEnabled), ViewModelToModelMode.Get)]
    public bool IsSecondStreamEnabled => GetValue<bool>(IsSecondStreamEnabledProperty);

    /// <summary>
    /// While this is above zero, IsChannelEnabledChangingCommandExecute ignores requests.
    /// StartCountdown sets it to 3 and lowers it by one each second.
    /// </summary>
    public int CountdownForIsChannelEnabled
    {
        get => GetValue<int>(IsChannelEnabledCountdownProperty);
        private set => SetValue(IsChannelEnabledCountdownProperty, value);
    }

    [ViewModelToModel(nameof(Channel), nameof(IVideoChannel.IsAdam), ViewModelToModelMode.Get)]
    public bool IsAdam => GetValue<bool>(IsAdamProperty);

    /// <summary>
    /// Setting Name also writes the same value into ExtraName. Both are mapped to CommonSettings,
    /// so setting Name = "Gate" pushes "Gate" into both ChannelCommonSettings.Name and ExtraName.
    /// </summary>
    [ViewModelToModel(nameof(CommonSettings), nameof(ChannelCommonSettings.Name))]
    public string? Name
    {
        get => GetValue<string?>(NameProperty);
        set
        {
            SetValue(NameProperty, value);
            SetValue(ExtraNameProperty, value);
        }
    }

    [ViewModelToModel(nameof(CommonSettings), nameof(ChannelCommonSettings.ExtraID))]
    public string? ExtraID
    {
        get => GetValue<string?>(ExtraIDProperty);
        set => SetValue(ExtraIDProperty, value);
    }

    [ViewModelToModel(nameof(CommonSettings), nameof(ChannelCommonSettings.ExtraName))]
    public string? ExtraName
    {
        get => GetValue<string?>(ExtraNameProperty);
        set => SetValue(ExtraNameProperty, value);
    }
    /// <summary>
    /// ChannelId is zero-based, so one is added for display: ChannelId 0 gives the localized
    /// default name followed by " 1".
    /// </summary>
    public string ChannelDefaultName => $"{Localization.ChannelDefaultName} {Channel.ChannelId + 1}";
    public bool CanSetExtraID => true;

    /// <summary>
    /// Changes to the mapped ImageTransformation are copied into VideoPlayerViewModel.ImageRotation
    /// in OnModelPropertyChanged, so the picture rotates to match.
    /// </summary>
    [ViewModelToModel(nameof(CommonSettings), nameof(ChannelCommonSettings.ImageTransformation))]
    public ImageTransformationType ImageRotation
    {
        get => GetValue<ImageTransformationType>(ImageRotationProperty);
        set => SetValue(ImageRotationProperty, value);
    }

    [ViewModelToModel(nameof(CommonSettings), nameof(ChannelCommonSettings.Location))]
    public string? Location
    {
        get => GetValue<string?>(LocationProperty);
        set => SetValue(LocationProperty, value);
    }

    [ViewModelToModel(nameof(CommonSettings), nameof(ChannelCommonSettings.Latitude))]
    public string? Latitude
    {
        get => GetValue<string?>(LatitudeProperty);
        set => SetValue(LatitudeProperty, value);
    }

    [ViewModelToModel(nameof(CommonSettings), nameof(ChannelCommonSettings.Longitude))]
    public string? Longitude
    {
        get => GetValue<string?>(LongitudeProperty);
        set => SetValue(LongitudeProperty, value);
    }

    [ViewModelToModel(nameof(CommonSettings), nameof(ChannelCommonSettings.TitleShort))]
    public string? TitleShort
    {
        get => GetValue<string?>(TitleShortProperty);
        set => SetValue(TitleShortProperty, value);
    }

    [ViewModelToModel(nameof(CommonSettings), nameof(ChannelCommonSettings.HomeAddress))]
    public string? HomeAddress
    {
        get => GetValue<string?>(HomeAddressProperty);
        set => SetValue(HomeAddressProperty, value);
    }

    [ViewModelToModel(nameof(CommonSettings), nameof(ChannelCommonSettings.DistrictName))]
    public string? DistrictName
    {
        get => GetValue<string?>(DistrictNameProperty);
        set => SetValue(DistrictNameProperty, value);
    }

    [ViewModelToModel(nameof(CommonSettings), nameof(ChannelCommonSettings.CameraTypeName))]
    public string? CameraTypeName
    {
        get => GetValue<string?>(CameraTypeNameProperty);
        set => SetValue(CameraTypeNameProperty, value);
    }

    /// <summary>
    /// SupportIEditableObject = false stops Catel from wrapping the model in BeginEdit/CancelEdit.
    /// Edits go straight to the channel. It is set only in the constructor.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public IVideoChannel? Channel
    {
        get => GetValue<IVideoChannel?>(ChannelProperty);
        private set => SetValue(ChannelProperty, value);
    }

    [Model(SupportIEditableObject = false)]
    public ChannelCommonSettings? CommonSettings
    {
        get => GetValue<ChannelCommonSettings?>(CommonSettingsProperty);
        private set => SetValue(CommonSettingsProperty, value);
    }

    public VideoPlayerViewModel? VideoPlayerViewModel
    {
        get => GetValue<VideoPlayerViewModel?>(VideoPlayerViewModelProperty);
        private set => SetValue(VideoPlayerViewModelProperty, value);
    }

    public SensorDataViewModel? SensorDataViewModel
    {
        get => GetValue<SensorDataViewModel?>(SensorDataViewModelProperty);
        private set => SetValue(SensorDataViewModelProperty, value);
    }

    /// <summary>
    /// Despite its name this is a TimeSpan. It holds the total time spent between UpdateStarted and
    /// UpdateEnded during the last statistics interval. For example, three 5 ms updates within one
    /// second give 15 ms.
    /// </summary>
    public TimeSpan ImageUpdateMs
    {
        get => GetValue<TimeSpan>(ImageUpdateMsProperty);
        private set => SetValue(ImageUpdateMsProperty, value);
    }

    /// <summary>
    /// Copied from the player on each statistics tick, together with QueueDuration.
    /// </summary>
    public int QueueCount
    {
        get => GetValue<int>(QueueCountProperty);
        private set => SetValue(QueueCountProperty, value);
    }

    public TimeSpan QueueDuration
    {
        get => GetValue<TimeSpan>(QueueDurationProperty);
        private set => SetValue(QueueDurationProperty, value);
    }

    /// <summary>
    /// Accumulates only the time between UpdateStarted and UpdateEnded across several updates.
    /// OnStatisticTimerTick reads it and resets it.
    /// </summary>
    private readonly Stopwatch _imageUpdateStopwatch = new();

    /// <summary>
    /// Toggles the channel between enabled and disabled, subject to the countdown lock.
    /// </summary>
    public Command IsChannelEnabledChangingCommand { get; }

    /// <summary>
    /// Null whenever no PTZ session is open. ClearPtzSession destroys it before the session it uses
    /// is disposed.
    /// </summary>
    public PtzPlaceHolderViewModel? PtzControlsViewModel
    {
        get => GetValue<PtzPlaceHolderViewModel?>(PtzControlsViewModelProperty);
        private set => SetValue(PtzControlsViewModelProperty, value);
    }

    /// <summary>
    /// Audio start failures from the player join the shared error list.
    /// </summary>
    private void VideoPlayerViewModel_ErrorOnStartAudio([MaybeNull] object sender, ErrorOnStartAudioEventArgs e)
    {
        AddError(e.Message);
    }

    private void AddError(string message)
    {
        // BeginInvokeIfRequired moves the append onto the dispatcher thread, because callers
        // include timer, reporter and PTZ callbacks. The entry uses the culture's short date and
        // long time patterns, for example "<date> 14:03:27 Connection lost".
        _dispatcherService.BeginInvokeIfRequired(new Action<string>(msg => { Errors.Add($"{DateTime.Today:d} {DateTime.Now:T} {msg}"); }), message);
    }

    /// <summary>
    /// Rebuilds the statistics view model for whichever stream the observer reports as changed.
    /// </summary>
    private void StateObserverOnPropertyChanged([MaybeNull] object sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(VideoChannelStateObserver.MainStreamStatistics):
                // Statistics are rebuilt only while the channel is enabled. Otherwise the nulls
                // set when the channel was disabled stay in place after late observer updates.
                if (IsChannelEnabled)
                {
                    MainStreamStatistics = CameraStatisticsViewModel.Create(_stateObserver.MainStreamStatistics, Channel!, _descriptionsService);
                }

                break;
            case nameof(VideoChannelStateObserver.SubStreamStatistics):
                if (IsChannelEnabled)
                {
                    SubStreamStatistics = CameraStatisticsViewModel.Create(_stateObserver.SubStreamStatistics, Channel!, _descriptionsService);
                    // The player's flag is recomputed with the same rule as in the constructor, so
                    // the player sees whether the new sub stream statistics have a picture size.
                    VideoPlayerViewModel!.SubStreamHasStatistics = !(_stateObserver.SubStreamStatistics?.PictureSize.IsEmpty ?? true);
                }

                break;
        }
    }

    /// <summary>
    /// Teardown order: PTZ first, then the player's handlers are removed before it is destroyed so
    /// no events arrive during destruction, then settings, sensors and the observer, and finally
    /// the lifetime token is cancelled.
    /// </summary>
    protected override Task CloseAsync()
    {
        ClearPtzSession();

        VideoPlayerViewModel!.UpdateStarted -= VideoPlayerViewModel_UpdateStarted;
        VideoPlayerViewModel.UpdateEnded -= VideoPlayerViewModel_UpdateEnded;
        VideoPlayerViewModel.PlayerStarted -= VideoPlayerViewModel_PlayerStarted;
        VideoPlayerViewModel.PlayerStopped -= VideoPlayerViewModel_PlayerStopped;
        VideoPlayerViewModel.ChannelEnableChanged -= VideoPlayerViewModel_ChannelEnableChanged;
        VideoPlayerViewModel.ErrorOnStartAudio -= VideoPlayerViewModel_ErrorOnStartAudio;
        CatelViewModelHelper.Destroy(VideoPlayerViewModel);

        CommonSettings!.Dispose();
        // The sensor view model is closed only when the channel has sensors. The close is started
        // but not awaited.
        if (Channel!.Sensors.Any())
        {
            SensorDataViewModel?.CloseViewModelAsync(false);
        }

        // The handler is removed before Dispose so the observer cannot call back into a closing
        // view model.
        _stateObserver.PropertyChanged -= StateObserverOnPropertyChanged;
        _stateObserver.Dispose();

        _lifetime.Cancel();
        _lifetime.Dispose();

        return base.CloseAsync();
    }

    /// <summary>
    /// Does nothing when no session is open. Otherwise it unbinds and destroys the PTZ view model
    /// before disposing the session that view model was built on.
    /// </summary>
    private void ClearPtzSession()
    {
        if (_ptzSession is null)
        {
            return;
        }

        var ptzViewModel = PtzControlsViewModel;
        PtzControlsViewModel = null;
        CatelViewModelHelper.Destroy(ptzViewModel);
        _ptzSession.Dispose();
        _ptzSession = null;
    }

    /// <summary>
    /// Any open session is closed first, so repeated calls leave at most one session. A channel
    /// that is not PTZ ends with none.
    /// </summary>
    private void StartPtzSession()
    {
        if (_ptzSession is not null)
        {
            ClearPtzSession();
        }

        if (!Channel!.IsPtz)
        {
            return;
        }

        try
        {
            // On failure the message goes to Errors and the method returns, leaving _ptzSession
            // null and no PTZ controls.
            _ptzSession = Channel.AcquireIpPTZSession(_traceSystem.Trace);
        }
        catch (Exception e)
        {
            AddError(e.Message);
            return;
        }

        // Identifies the channel to the PTZ controls by server host, port and channel id.
        var marker = new ChannelMarker(Channel.Server.Host, Channel.Server.Port, Channel.ChannelId);

        // The PTZ view model gets AddError so its failures land in the same list, and the player
        // is given it as its PTZ view chooser.
        PtzControlsViewModel = _viewModelFactory.CreateViewModel<PtzPlaceHolderViewModel>(new PtzPlaceHolderViewModel.ConstructorArgs(Channel, marker, _ptzSession, AddError));
        VideoPlayerViewModel!.PtzViewChooser = PtzControlsViewModel;
    }

    /// <summary>
    /// async void because it overrides a notification hook. The base call comes after the switch,
    /// so in the HasUnsavedChanges case it runs only once the save has finished or been cancelled.
    /// </summary>
    protected override async void OnModelPropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(IVideoChannel.IsSignalLost):
                Image = null;
                break;

            case nameof(IVideoChannel.IsEnabled):
                // Disabling clears the image, the PTZ session and both statistics. Enabling only
                // restarts PTZ, and statistics come back through observer events.
                if (!Channel!.IsEnabled)
                {
                    Image = null;
                    ClearPtzSession();
                    MainStreamStatistics = null;
                    SubStreamStatistics = null;
                    VideoPlayerViewModel!.SubStreamHasStatistics = false;
                }
                else
                {
                    StartPtzSession();
                }

                break;

            case nameof(IVideoChannel.IsSecondStreamEnabled):
                // Only the off transition matters here. New sub stream statistics arrive through
                // the observer.
                if (!Channel!.IsSecondStreamEnabled)
                {
                    SubStreamStatistics = null;
                    VideoPlayerViewModel!.SubStreamHasStatistics = false;
                }

                break;

            case nameof(IVideoChannel.IsPtz):
                if (Channel!.IsPtz)
                {
                    StartPtzSession();
                }
                else
                {
                    ClearPtzSession();
                }

                break;

            // While the channel is disabled, any change to the audio flag also stops audio
            // playback in the player.
            case nameof(IVideoChannel.IsAudioEnabled):
                if (!IsChannelEnabled)
                {
                    VideoPlayerViewModel!.IsAudioPlaying = false;
                }

                break;

            case nameof(CommonSettings.HasUnsavedChanges):
                // Auto-save: every unsaved edit is saved right away, with the lifetime token so
                // that closing the screen can abandon it.
                if (CommonSettings!.HasUnsavedChanges)
                {
                    try
                    {
                        await CommonSettings.SaveAsync(_traceSystem.Trace, _lifetime.Token, false);
                    }
                    catch (OperationCanceledException)
                    {
                        // The screen closed while the save was still running.
                    }
                }

                break;

            case nameof(CommonSettings.HasExternalChanges):
                // Local settings are thrown away and reloaded from the channel. The rotation is
                // copied by hand because the new instance does not pass through the
                // ImageTransformation case below.
                if (CommonSettings!.HasExternalChanges)
                {
                    CommonSettings.Dispose();
                    CommonSettings = Channel!.CreateCommonSettings();
                    VideoPlayerViewModel!.ImageRotation = CommonSettings.ImageTransformation;
                }

                break;

            case nameof(CommonSettings.ImageTransformation):
                // Keeps the player's rotation equal to the current settings.
                VideoPlayerViewModel!.ImageRotation = CommonSettings!.ImageTransformation;
                break;
        }

        base.OnModelPropertyChanged(sender, args);
    }

    private void VideoPlayerViewModel_PlayerStarted([MaybeNull] object sender, EventArgs e)
    {
        // The first tick comes after one second, then one every second on a thread-pool thread.
        // The this argument is passed as state but not read.
        _statisticTimer = new Timer(OnStatisticTimerTick, this, TimeSpan.FromMilliseconds(1000), TimeSpan.FromMilliseconds(1000));
    }

    private void VideoPlayerViewModel_PlayerStopped([MaybeNull] object sender, EventArgs e)
    {
        _statisticTimer?.Dispose();
    }

    private void OnStatisticTimerTick([MaybeNull] object state)
    {
        // Without a running player there is nothing to sample, so the stopwatch keeps accumulating
        // until the next tick that finds one.
        if (!VideoPlayerViewModel!.VideoPlayerExists)
        {
            return;
        }

        QueueCount = VideoPlayerViewModel.QueueCount;
        QueueDuration = VideoPlayerViewModel.QueueDuration;
        // Reading and then resetting makes each reported value cover one interval only.
        ImageUpdateMs = _imageUpdateStopwatch.Elapsed;
        _imageUpdateStopwatch.Reset();
    }

    private void IsChannelEnabledChangingCommandExecute()
    {
        // A countdown still running means a recent change is settling, so the request is dropped,
        // not queued.
        if (CountdownForIsChannelEnabled > 0)
        {
            return;
        }

        // The direction comes from the mirrored IsChannelEnabled. The new state reaches this view
        // model later through the IsEnabled model change.
        if (IsChannelEnabled)
        {
            Channel!.Disable();
        }
        else
        {
            Channel!.Enable();
        }
    }

    /// <summary>
    /// Trace: the value is set to 3, then ticks at 1, 2 and 3 seconds bring it to 2, 1 and 0. At 0
    /// the callback swaps the field to null and disposes the timer.
    /// </summary>
    private void StartCountdown()
    {
        CountdownForIsChannelEnabled = 3;

        Timer? timer = new(_ =>
        {
            CountdownForIsChannelEnabled--;
            if (CountdownForIsChannelEnabled <= 0)
            {
                Interlocked.Exchange(ref _timerForCanSetIsEnabled, null)?.Dispose();
            }
        }, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        // Installs the new timer and disposes any previous one, so a restarted countdown does not
        // also decrement from the old timer.
        Interlocked.Exchange(ref _timerForCanSetIsEnabled, timer)?.Dispose();
    }

    /// <summary>
    /// The player reports each enable change, and the command is then locked for about three
    /// seconds.
    /// </summary>
    private void VideoPlayerViewModel_ChannelEnableChanged([MaybeNull] object sender, EventArgs e)
    {
        StartCountdown();
    }

    private void VideoPlayerViewModel_UpdateStarted([MaybeNull] object sender, EventArgs e)
    {
        // Paired with UpdateEnded so that only update time is counted into ImageUpdateMs.
        _imageUpdateStopwatch.Start();
    }

    private void VideoPlayerViewModel_UpdateEnded([MaybeNull] object sender, EventArgs e)
    {
        _imageUpdateStopwatch.Stop();
    }

    /// <summary>
    /// Register the CurrentImageSize property so it is known in the class.
    /// </summary>
    public static readonly PropertyData CurrentImageSizeProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, Size>(x => x.CurrentImageSize);

    /// <summary>
    /// Register the Image property so it is known in the class.
    /// </summary>
    public static readonly PropertyData ImageProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, BitmapSource?>(x => x.Image);

    /// <summary>
    /// Register the HasAlarm property so it is known in the class.
    /// </summary>
    public static readonly PropertyData HasAlarmProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, bool>(x => x.HasAlarm);

    /// <summary>
    /// Register the MainStreamStatistics property so it is known in the class.
    /// </summary>
    public static readonly PropertyData MainStreamStatisticsProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, CameraStatisticsViewModel?>(x => x.MainStreamStatistics);

    /// <summary>
    /// Register the SubStreamStatistics property so it is known in the class.
    /// </summary>
    public static readonly PropertyData SubStreamStatisticsProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, CameraStatisticsViewModel?>(x => x.SubStreamStatistics);

    /// <summary>
    /// Register the IsChannelEnabled property so it is known in the class.
    /// </summary>
    public static readonly PropertyData IsChannelEnabledProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, bool>(x => x.IsChannelEnabled);

    /// <summary>
    /// Register the CanPlayAudio property so it is known in the class.
    /// </summary>
    public static readonly PropertyData CanPlayAudioProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, bool>(x => x.CanPlayAudio);

    /// <summary>
    /// Register the IsSecondStreamEnabled property so it is known in the class.
    /// </summary>
    public static readonly PropertyData IsSecondStreamEnabledProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, bool>(x => x.IsSecondStreamEnabled);

    /// <summary>
    /// Register the CountdownForIsChannelEnabled property so it is known in the class.
    /// </summary>
    public static readonly PropertyData IsChannelEnabledCountdownProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, int>(x => x.CountdownForIsChannelEnabled);

    /// <summary>
    /// Register the IsAdam property so it is known in the class.
    /// </summary>
    public static readonly PropertyData IsAdamProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, bool>(x => x.IsAdam);

    /// <summary>
    /// Register the Name property so it is known in the class.
    /// </summary>
    public static readonly PropertyData NameProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, string?>(x => x.Name);
    /// <summary>
    /// These keys are what GetValue and SetValue use for ExtraID and ExtraName, and the Name setter
    /// writes ExtraNameProperty directly.
    /// </summary>
    public static readonly PropertyData ExtraIDProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, string?>(x => x.ExtraID);
    public static readonly PropertyData ExtraNameProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, string?>(x => x.ExtraName);

    /// <summary>
    /// Register the ImageRotation property so it is known in the class.
    /// </summary>
    public static readonly PropertyData ImageRotationProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, ImageTransformationType>(x => x.ImageRotation);

    /// <summary>
    /// Register the Location property so it is known in the class.
    /// </summary>
    public static readonly PropertyData LocationProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, string?>(x => x.Location);

    /// <summary>
    /// Register the Latitude property so it is known in the class.
    /// </summary>
    public static readonly PropertyData LatitudeProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, string?>(x => x.Latitude);

    /// <summary>
    /// Register the Longitude property so it is known in the class.
    /// </summary>
    public static readonly PropertyData LongitudeProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, string?>(x => x.Longitude);

    /// <summary>
    /// Register the TitleShort property so it is known in the class.
    /// </summary>
    public static readonly PropertyData TitleShortProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, string?>(x => x.TitleShort);

    /// <summary>
    /// Register the HomeAddress property so it is known in the class.
    /// </summary>
    public static readonly PropertyData HomeAddressProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, string?>(x => x.HomeAddress);

    /// <summary>
    /// Register the DistrictName property so it is known in the class.
    /// </summary>
    public static readonly PropertyData DistrictNameProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, string?>(x => x.DistrictName);

    /// <summary>
    /// Register the CameraTypeName property so it is known in the class.
    /// </summary>
    public static readonly PropertyData CameraTypeNameProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, string?>(x => x.CameraTypeName);

    /// <summary>
    /// Register the Channel property so it is known in the class.
    /// </summary>
    public static readonly PropertyData ChannelProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, IVideoChannel?>(x => x.Channel);
    /// <summary>
    /// Each key names the property in the lambda for Catel. A property without a registered key
    /// here cannot be read or written through GetValue/SetValue.
    /// </summary>
    public static readonly PropertyData CommonSettingsProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, ChannelCommonSettings?>(x => x.CommonSettings);
    public static readonly PropertyData VideoPlayerViewModelProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, VideoPlayerViewModel?>(x => x.VideoPlayerViewModel);
    public static readonly PropertyData SensorDataViewModelProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, SensorDataViewModel?>(x => x.SensorDataViewModel);
    public static readonly PropertyData ImageUpdateMsProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, TimeSpan>(x => x.ImageUpdateMs);
    public static readonly PropertyData QueueCountProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, int>(x => x.QueueCount);
    public static readonly PropertyData QueueDurationProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, TimeSpan>(x => x.QueueDuration);
    public static readonly PropertyData PtzControlsViewModelProperty = RegisterProperty<ChannelVideoAndStatisticViewModel, PtzPlaceHolderViewModel?>(x => x.PtzControlsViewModel);

    /// <summary>
    /// Bundles the channel and the caller's error list. The constructor rejects null values for
    /// either.
    /// </summary>
    public class ConstructorArgs(IVideoChannel channel, LimitedObservableCollection<string> errors)
    {
        public IVideoChannel Channel { get; } = channel;

        public LimitedObservableCollection<string> Errors { get; } = errors;
    }
}
