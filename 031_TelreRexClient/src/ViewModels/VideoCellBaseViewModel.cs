/*
 * Abstract base view model for one video cell: it keeps the cell's display state, turns that state
 * into render parameters for a player, and keeps stream and frame-rate choices, channel icon and
 * color, and audio in step with the attached channel. Options and markers are mirrored from the
 * VideoCell, IVideoOptions and IAppOptions models into Catel properties. Changes arrive through
 * OnPropertyChanged, through channel, zoom and service events, and through IRenderTarget frame
 * callbacks. Most of these paths end in UpdateProcessingParameters, which recomputes
 * DesiredFrameSize and RotationMode and raises RenderParamsChanged for the player. A subclass
 * calls SetChannel to attach a channel and supplies the player, audio, snapshot and subscription
 * hooks. Every event handler attached in the constructor or on a channel change is detached in
 * CloseAsync.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Catel;
using Catel.Collections;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using Catel.MVVM.Converters;
using Catel.Windows;
using Catel.Windows.Threading;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Audio;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Play;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using TelreRex.UICommon.Helpers;

namespace TelreRex.Client.ViewModels
{
    // The player's stream modes, not the server protocol's VideoStreamMode of namespace TelreRex.
    using VideoStreamMode = TelreRex.Play.Video.VideoStreamMode;

    /// <summary>
    /// Besides being a Catel view model, the cell is a drag source, the target that receives
    /// rendered bitmaps, a sink for diagnostics, and a source of frame snapshots.
    /// </summary>
    public abstract class VideoCellBaseViewModel : ViewModelBase, IDragSource, IRenderTarget<BitmapSource>, IDiagnosticTarget, ISnapshotable
    {
        public static readonly PropertyData CurrentImageSizeProperty = RegisterProperty<VideoCellBaseViewModel, Size>(x => x.CurrentImageSize);
        public static readonly PropertyData ChannelProperty = RegisterProperty<VideoCellBaseViewModel, IServerChannel>(x => x.Channel);

        public static readonly PropertyData MarkerProperty = RegisterProperty<VideoCellBaseViewModel, Marker>(x => x.Marker);
        public static readonly PropertyData VideoCellProperty = RegisterProperty<VideoCellBaseViewModel, VideoCell>(x => x.VideoCell);
        /// <summary>
        /// The Show* flags and BetaFeaturesEnabled default to false and then follow AppOptions one
        /// way through the ViewModelToModel mappings below.
        /// </summary>
        public static readonly PropertyData ShowFrameSourceStatisticProperty = RegisterProperty(nameof(ShowFrameSourceStatistic), false);
        public static readonly PropertyData ShowFpsProperty = RegisterProperty(nameof(ShowFps), false);
        public static readonly PropertyData ShowResolutionProperty = RegisterProperty(nameof(ShowResolution), false);
        public static readonly PropertyData ShowDelayPlotProperty = RegisterProperty(nameof(ShowDelayPlot), false);

        public static readonly PropertyData RotationProperty = RegisterProperty(nameof(Rotation), Rotation.Rotate0);
        public static readonly PropertyData IsVirtualPtzAvailableProperty = RegisterProperty<VideoCellBaseViewModel, bool>(x => x.IsVirtualPtzAvailable);
        public static readonly PropertyData ShowFrameStatisticProperty = RegisterProperty(nameof(ShowFrameStatistic), false);
        public static readonly PropertyData BetaFeaturesEnabledProperty = RegisterProperty(nameof(BetaFeaturesEnabled), false);
        public static readonly PropertyData StretchModeProperty = RegisterProperty(nameof(StretchMode), Stretch.Uniform);

        public static readonly PropertyData VideoOptionsProperty =
            RegisterProperty<VideoCellBaseViewModel, IVideoOptions>(x => x.VideoOptions);

        public static readonly PropertyData IsUsingDeeperColorProperty = RegisterProperty(nameof(IsUsingDeeperColor), false);
        public static readonly PropertyData OptimizePerformanceProperty = RegisterProperty(nameof(OptimizePerformance), false);
        public static readonly PropertyData LowQualityPostprocessingProperty = RegisterProperty(nameof(LowQualityPostprocessing), false);
        /// <summary>
        /// The default is an empty array, not null, so bindings over DiagnosticMessages see an
        /// empty list until the diagnostic target reports errors.
        /// </summary>
        public static readonly PropertyData DiagnosticMessageProperty = RegisterProperty<VideoCellBaseViewModel, IReadOnlyList<IErrorDescriptor>>(x => x.DiagnosticMessages, Array.Empty<IErrorDescriptor>());
        public static readonly PropertyData IsRequestingAudioProperty = RegisterProperty(nameof(IsRequestingAudio), false);

        public static readonly PropertyData AppOptionsProperty = RegisterProperty<VideoCellBaseViewModel, IAppOptions>(x => x.AppOptions);
        public static readonly PropertyData TitleOptionsProperty = RegisterProperty<VideoCellBaseViewModel, ITitleOptions>(x => x.TitleOptions);
        public static readonly PropertyData SubstreamThresholdProperty = RegisterProperty<VideoCellBaseViewModel, int?>(x => x.SubstreamThreshold);
        public static readonly PropertyData IsWindowActiveProperty = RegisterProperty(nameof(IsWindowActive), false);

        /// <summary>
        /// The selected modes start as automatic stream selection and all frames; they are replaced
        /// as soon as a channel is attached and its stored modes are read from IVideoModesService.
        /// </summary>
        public static readonly PropertyData SelectedStreamModeProperty = RegisterProperty<VideoCellBaseViewModel, VideoStreamMode>(x =>
            x.SelectedVideoStreamMode, AutoVideoStreamMode.Mode);

        public static readonly PropertyData SelectedFrameRateModeProperty = RegisterProperty<VideoCellBaseViewModel, FrameRateMode>(x =>
            x.SelectedFrameRateMode, AllFramesMode.Mode);

        public static readonly PropertyData SelectedChannelIconProperty = RegisterProperty<VideoCellBaseViewModel, ChannelIcon>(x =>
            x.SelectedChannelIcon, ChannelIconFactory.Empty);

        public static readonly PropertyData SelectedChannelIconColorProperty = RegisterProperty<VideoCellBaseViewModel, SolidColorBrush>(x =>
            x.SelectedChannelIconColor!, ColorHelper.Colors.First());

        /// <summary>
        /// The icon size is 32 by default and has only a private setter, so the shown code never
        /// changes it.
        /// </summary>
        public static readonly PropertyData SelectedChannelIconSizeProperty = RegisterProperty<VideoCellBaseViewModel, int>(x =>
            x.SelectedChannelIconSize, 32);

        public static readonly PropertyData IsSelectedProperty = RegisterProperty<VideoCellBaseViewModel, bool>(x => x.IsSelected);
        public static readonly PropertyData IsExpandedProperty = RegisterProperty<VideoCellBaseViewModel, bool>(x => x.IsExpanded);

        protected VideoCellBaseViewModel(
            VideoCell videoCell,
            IAppOptions appOptions,
            ITitleOptions titleOptions,
            IVideoOptions videoOptions,
            IViewModelFactory viewModelFactory,
            IChannelsProvider channelsProvider,
            IBackgroundTaskService backgroundTaskService,
            IChannelDisplaySettingsService channelDisplaySettingsService,
            IVideoModesService videoModesService)
        {
            // The live-cell counter is changed with Interlocked because the finalizer that
            // decrements it runs on the finalizer thread, not on the thread that built the cell.
            Interlocked.Increment(ref TraceLifeObjectsCounter.CellsCount);

            // Validation is suspended while the constructor assigns the registered properties, and
            // the using block resumes it at the end.
            using (SuspendValidations())
            {
                VideoCell = videoCell ?? throw new ArgumentNullException("videoCell");
                AppOptions = appOptions ?? throw new ArgumentNullException("appOptions");
                TitleOptions = titleOptions ?? throw new ArgumentNullException("titleOptions");
                VideoOptions = videoOptions ?? throw new ArgumentNullException("videoOptions");
                ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException("viewModelFactory");
                BackgroundTaskService = backgroundTaskService ?? throw new ArgumentNullException("backgroundTaskService");
                VideoModesService = videoModesService ?? throw new ArgumentNullException("videoModesService");

                StartAudioCommand = new Command(ExecuteStartAudioCommand);

                ZoomActivateCommand = new Command(() => DigitalZoom.SwitchActive());
                RemoveGlyphCommand = new Command<IGlyphViewModel>(RemoveGlyph);
                // The command carries the export-snapshot tag, and the tag's CanExecuteChanged is
                // relayed to the command so that its enabled state is re-evaluated; CloseAsync
                // removes this handler.
                SaveFrameSnapshotCommand = new Command(ExecuteSaveFrameSnapshotCommand, tag: SecurityCommandsTags.ExportSnapshotCommandTag);
                SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged += SnapshotCommandTag_CanExecuteChanged;

                // Each error list reported through the diagnostic target replaces
                // DiagnosticMessages as a whole.
                DiagnosticTarget = new DiagnosticTargetImplementation(errors => DiagnosticMessages = errors);

                // The debug view model is chosen once, here. If both ShowDelayPlot and
                // ShowFrameStatistic are off it is a stub, and later changes to those options do
                // not swap it.
                DebugInfoViewModel = (!appOptions.ShowDelayPlot && !appOptions.ShowFrameStatistic)
                    ? new EmptyVideoCellDebugInfo()
                    : new VideoCellDebugInfoViewModel(appOptions, this.GetDependencyResolver().Resolve<ISoundManager>(), this);

                // This must follow the creation of DiagnosticTarget and RemoveGlyphCommand,
                // because the observer receives both and builds glyph view models from
                // VideoCell.Glyphs.
                VideoCellGlyphsObserver = new Surveillance.VideoCellGlyphsObserver(VideoCell.Glyphs, channelsProvider, viewModelFactory,
                    DiagnosticTarget, RemoveGlyphCommand);

                // Only the initial delay-plot flag is copied here; later changes arrive through
                // the ShowDelayPlot case in OnPropertyChanged.
                CurrentFrame.ShowDelayPlot = ShowDelayPlot;

                // DigitalZoom is assigned late in the constructor, which is why
                // UpdateProcessingParameters tolerates a null zoom.
                DigitalZoom = new CellDigitalZoom(VideoCell);
                DigitalZoom.FieldOfViewChanged += DigitalZoom_FieldOfViewChanged;
                DigitalZoom.PropertyChanged += DigitalZoom_PropertyChanged;

                VideoModesService.SettingsChanged += VideoModesService_SettingsChanged;

                // Marker is read from VideoCell through its mapping. Without a marker there is
                // nothing to key profile settings on, so a stub is used.
                DisplaySettings = (Marker != null)
                    ? new VideoCellProfileDisplaySettings(Marker!, channelDisplaySettingsService)
                    : new VideoCellStubDisplaySettings();

                ChannelIcons = ChannelIconFactory.AvailableIcons;
            }
        }

        /// <summary>
        /// Applies modes that IVideoModesService reports for a source, but only when the source is
        /// this cell's channel. The applied modes are stored first. The Selected* properties are
        /// then set with _updatedFromCode raised, so OnPropertyChanged does not write them back to
        /// the service and trigger a second settings round.
        /// </summary>
        private void VideoModesService_SettingsChanged(object sender, VideoModesSource settings)
        {
            if (Channel == null || Channel.Marker != settings.SourceMarker)
            {
                return;
            }

            FrameRateMode = settings.FrameRateMode;
            VideoStreamMode = settings.VideoStreamMode;

            // The flag must be cleared afterwards, or later user selections would be ignored.
            _updatedFromCode = true;
            SelectedFrameRateMode = FrameRateMode;
            SelectedVideoStreamMode = VideoStreamMode;
            _updatedFromCode = false;

            UpdateProcessingParameters();
        }

        ~VideoCellBaseViewModel()
        {
            Interlocked.Decrement(ref TraceLifeObjectsCounter.CellsCount);
        }

        private void SnapshotCommandTag_CanExecuteChanged(object sender, EventArgs e)
        {
            SaveFrameSnapshotCommand.RaiseCanExecuteChanged();
        }

        Snapshot<BitmapSource> ISnapshotable.GetFrameSnapshot()
        {
            return GetFrameSnapshot();
        }

        /// <summary>
        /// The zoom turns the desired width and height into one size figure, which is compared
        /// against the substream threshold.
        /// </summary>
        private int EffectiveFrameSize => DigitalZoom.GetEffectiveFrameSize(DesiredFrameSize.Width, DesiredFrameSize.Height);

        /// <summary>
        /// With no stream mode the substream is wanted. A missing threshold is passed as 800, so
        /// SubstreamThreshold null and 800 behave the same.
        /// </summary>
        public bool IsSubstreamDesired => VideoStreamMode?.IsSubstream(EffectiveFrameSize, SubstreamThreshold ?? 800) ?? true;
        /// <summary>
        /// With no frame-rate mode, key frames only is not wanted. Otherwise the mode decides,
        /// given whether the cell is expanded.
        /// </summary>
        public virtual bool IsKeyFramesDesired => FrameRateMode?.IsKeyFrames(IsExpanded) ?? false;

        /// <summary>
        /// The applied stream and frame-rate modes. They are what the service holds for the channel
        /// and what the two Desired properties above read, while the Selected* properties are the
        /// bound selections.
        /// </summary>
        private VideoStreamMode VideoStreamMode { get; set; }
        public FrameRateMode FrameRateMode { get; private set; }

        private IVideoModesService VideoModesService { get; }

        /// <summary>
        /// Gets or sets the <see cref="VideoCell"/> model.
        /// </summary>
        /// <value>The video cell.</value>
        [Model(SupportIEditableObject = false)]
        public VideoCell VideoCell
        {
            get { return GetValue<VideoCell>(VideoCellProperty); }
            private set { SetValue(VideoCellProperty, value); }
        }

        [Model(SupportIEditableObject = false)]
        public IVideoOptions VideoOptions
        {
            get { return GetValue<IVideoOptions>(VideoOptionsProperty); }
            set { SetValue(VideoOptionsProperty, value); }
        }

        [Model(SupportIEditableObject = false)]
        public IAppOptions AppOptions
        {
            get { return GetValue<IAppOptions>(AppOptionsProperty); }
            private set { SetValue(AppOptionsProperty, value); }
        }

        [Model(SupportIEditableObject = false)]
        public ITitleOptions TitleOptions
        {
            get { return GetValue<ITitleOptions>(TitleOptionsProperty); }
            set { SetValue(TitleOptionsProperty, value); }
        }

        /// <summary>
        /// A read-only mirror of the marker of the VideoCell model, mapped by name.
        /// </summary>
        [ViewModelToModel(nameof(VideoCell))]
        public Marker Marker => GetValue<Marker>(MarkerProperty);

        public IServerChannel? Channel
        {
            get { return GetValue<IServerChannel>(ChannelProperty); }
            private set { SetValue(ChannelProperty, value); }
        }

        public Size CurrentImageSize
        {
            get { return GetValue<Size>(CurrentImageSizeProperty); }
            set { SetValue(CurrentImageSizeProperty, value); }
        }

        public bool IsRequestingAudio
        {
            get { return GetValue<bool>(IsRequestingAudioProperty); }
            protected set { SetValue(IsRequestingAudioProperty, value); }
        }

        public Rotation Rotation
        {
            get { return GetValue<Rotation>(RotationProperty); }
            private set { SetValue(RotationProperty, value); }
        }

        public bool IsExpanded
        {
            get { return GetValue<bool>(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// StretchMode follows VideoOptions.PreserveAspectRatio one way, through
        /// PreserveAspectRatioConverter.
        /// </summary>
        [ViewModelToModel(nameof(VideoOptions), "PreserveAspectRatio", ConverterType = typeof(PreserveAspectRatioConverter), Mode = ViewModelToModelMode.OneWay)]
        public Stretch StretchMode => GetValue<Stretch>(StretchModeProperty);

        /// <summary>
        /// OptimizePerformance mirrors the option named LowQualityPreprocessing, not a same-named
        /// option.
        /// </summary>
        [ViewModelToModel(nameof(VideoOptions), "LowQualityPreprocessing", Mode = ViewModelToModelMode.OneWay)]
        public bool OptimizePerformance => GetValue<bool>(OptimizePerformanceProperty);

        [ViewModelToModel(nameof(VideoOptions), Mode = ViewModelToModelMode.OneWay)]
        public bool LowQualityPostprocessing => GetValue<bool>(LowQualityPostprocessingProperty);

        [ViewModelToModel(nameof(VideoOptions), Mode = ViewModelToModelMode.OneWay)]
        public bool IsUsingDeeperColor => GetValue<bool>(IsUsingDeeperColorProperty);

        [ViewModelToModel(nameof(VideoOptions), Mode = ViewModelToModelMode.OneWay)]
        public int? SubstreamThreshold => GetValue<int?>(SubstreamThresholdProperty);

        public bool IsVirtualPtzAvailable
        {
            get { return GetValue<bool>(IsVirtualPtzAvailableProperty); }
            private set { SetValue(IsVirtualPtzAvailableProperty, value); }
        }

        /// <summary>
        /// A change made by the user here is saved to IVideoModesService for the channel in
        /// OnPropertyChanged, and then the render parameters are recomputed.
        /// </summary>
        public VideoStreamMode SelectedVideoStreamMode
        {
            get { return GetValue<VideoStreamMode>(SelectedStreamModeProperty); }
            set { SetValue(SelectedStreamModeProperty, value); }
        }

        public FrameRateMode SelectedFrameRateMode
        {
            get { return GetValue<FrameRateMode>(SelectedFrameRateModeProperty); }
            set { SetValue(SelectedFrameRateModeProperty, value); }
        }

        public ChannelIcon SelectedChannelIcon
        {
            get { return GetValue<ChannelIcon>(SelectedChannelIconProperty); }
            set { SetValue(SelectedChannelIconProperty, value); }
        }

        public IReadOnlyList<ChannelIcon> ChannelIcons { get; }

        public SolidColorBrush SelectedChannelIconColor
        {
            get { return GetValue<SolidColorBrush>(SelectedChannelIconColorProperty); }
            set { SetValue(SelectedChannelIconColorProperty, value); }
        }

        public int SelectedChannelIconSize
        {
            get { return GetValue<int>(SelectedChannelIconSizeProperty); }
            private set { SetValue(SelectedChannelIconSizeProperty, value); }
        }

        public IReadOnlyList<IErrorDescriptor> DiagnosticMessages
        {
            get { return GetValue<IReadOnlyList<IErrorDescriptor>>(DiagnosticMessageProperty); }
            private set { SetValue(DiagnosticMessageProperty, value); }
        }

        protected Surveillance.VideoCellGlyphsObserver VideoCellGlyphsObserver { get; }
        /// <summary>
        /// The glyph view models are owned and kept in step with the model's glyph list by
        /// VideoCellGlyphsObserver.
        /// </summary>
        public ReadOnlyObservableCollection<IGlyphViewModel> Glyphs => VideoCellGlyphsObserver.ViewModels;

        [ViewModelToModel(nameof(AppOptions), Mode = ViewModelToModelMode.OneWay)]
        public bool ShowFrameSourceStatistic => GetValue<bool>(ShowFrameSourceStatisticProperty);

        [ViewModelToModel(nameof(AppOptions), Mode = ViewModelToModelMode.OneWay)]
        public bool ShowFps => GetValue<bool>(ShowFpsProperty);

        [ViewModelToModel(nameof(AppOptions), Mode = ViewModelToModelMode.OneWay)]
        public bool ShowResolution => GetValue<bool>(ShowResolutionProperty);

        [ViewModelToModel(nameof(AppOptions), Mode = ViewModelToModelMode.OneWay)]
        public bool ShowDelayPlot => GetValue<bool>(ShowDelayPlotProperty);

        [ViewModelToModel(nameof(AppOptions), Mode = ViewModelToModelMode.OneWay)]
        public bool ShowFrameStatistic => GetValue<bool>(ShowFrameStatisticProperty);

        [ViewModelToModel(nameof(AppOptions), Mode = ViewModelToModelMode.OneWay)]
        public bool BetaFeaturesEnabled => GetValue<bool>(BetaFeaturesEnabledProperty);

        public bool IsWindowActive
        {
            get { return GetValue<bool>(IsWindowActiveProperty); }
            set { SetValue(IsWindowActiveProperty, value); }
        }
        public bool IsSelected
        {
            get { return GetValue<bool>(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// The dispatcher of the constructing thread is captured, so the cell must be created on
        /// the UI thread for the BeginInvokeIfRequired calls to marshal onto it.
        /// </summary>
        protected System.Windows.Threading.Dispatcher Dispatcher { get; } = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        public VideoFrameInfo CurrentFrame { get; } = new();

        /// <summary>
        /// The pixel size the player should produce. UpdateProcessingParameters derives it from
        /// CurrentImageSize and the zoom scale.
        /// </summary>
        public virtual System.Drawing.Size DesiredFrameSize { get; private set; }
        public RotationMode RotationMode { get; private set; }

        public abstract void SetPlayer(IVideoPlayer player);

        /// <summary>
        /// Raised after DesiredFrameSize and RotationMode are recomputed, so listeners read values
        /// that already match.
        /// </summary>
        public event EventHandler RenderParamsChanged;

        public Command SaveFrameSnapshotCommand { get; }
        public Command StartAudioCommand { get; }

        public Command ZoomActivateCommand { get;  }
        private Command<IGlyphViewModel> RemoveGlyphCommand { get; }

        public VideoCellDisplaySettings DisplaySettings { get; }
        public IVideoCellDebugInfo DebugInfoViewModel { get; }
        protected IViewModelFactory ViewModelFactory { get; }
        private IBackgroundTaskService BackgroundTaskService { get; }

        private DiagnosticTargetImplementation DiagnosticTarget { get; }
        private IChannelAppearanceManager? ChannelAppearanceManager { get; set; }

        private static SolidColorBrush DefaultBrush => ColorHelper.Colors.First();
        /// <summary>
        /// Remembers whether audio was requested at the moment the channel lost realtime audio, so
        /// it can be restarted when the capability returns.
        /// </summary>
        private bool WasAudioEnabled { get; set; }
        /// <summary>
        /// Set while code pushes service values into the Selected* properties, to tell those
        /// changes apart from user choices.
        /// </summary>
        private bool _updatedFromCode;
        /// <summary>
        /// How far the shown frame's timestamp may differ from a requested position, in either
        /// direction, before CheckFrameIsActualFor clears it.
        /// </summary>
        private static readonly TimeSpan PrepositionActualInterval = TimeSpan.FromSeconds(1.5);

        public CellDigitalZoom DigitalZoom { get; }

        /// <summary>
        /// The zoom ratio is set from the width-to-height ratio of frameSize before every frame.
        /// </summary>
        public void BeforeRender(System.Drawing.Size frameSize)
        {
            // Example: a 1920x1080 frame gives a ratio of about 1.778. The division is done in
            // double, so a zero height gives infinity or NaN rather than an exception.
            DigitalZoom.SetRatio((double)frameSize.Width / frameSize.Height);
        }

        /// <summary>
        /// The shown frame and the debug info are updated before the subclass hook runs, so
        /// OnFrameRendered sees the current frame state.
        /// </summary>
        public virtual void Update(FrameRenderingData<BitmapSource> data)
        {
            CurrentFrame.Update(data);
            DebugInfoViewModel.Update(data);
            OnFrameRendered(data);
        }

        /// <summary>
        /// Clears the shown frame when it is too far from a seek position. DateTime.MinValue means
        /// there is no position and is ignored. Example: position 12:00:10 and frame 12:00:08.4;
        /// that is below 12:00:08.5, so the frame is cleared. A frame at 12:00:11.5 is kept,
        /// because the bounds are inclusive.
        /// </summary>
        public void CheckFrameIsActualFor(DateTime position)
        {
            if (position == DateTime.MinValue)
            {
                return;
            }

            if (CurrentFrame.Timestamp < position - PrepositionActualInterval ||
                CurrentFrame.Timestamp > position + PrepositionActualInterval)
            {
                // The clear runs directly on the UI thread or is posted to it from any other
                // thread.
                Dispatcher.BeginInvokeIfRequired(CurrentFrame.Clear);
            }
        }

        /// <summary>
        /// The base version only stops audio. Subclasses extend it with their own cleanup.
        /// </summary>
        public virtual void Clear()
        {
            StopAudio();
        }

        /// <summary>
        /// Disposing the returned object ends the watch on that diagnostic.
        /// </summary>
        public IDisposable Watch(IDiagnostic diagnostic)
        {
            return DiagnosticTarget.Watch(diagnostic);
        }

        protected virtual void OnFrameRendered(FrameRenderingData<BitmapSource> data)
        {

        }

        /// <summary>
        /// One command toggles audio, choosing the action from the current request state.
        /// </summary>
        private void ExecuteStartAudioCommand()
        {
            if (IsRequestingAudio)
            {
                StopAudio();
            }
            else
            {
                StartAudio();
            }
        }

        private void ExecuteSaveFrameSnapshotCommand()
        {
            // The callback logs the snapshot against the channel with the timestamp it receives,
            // and it assumes a channel is attached when it runs.
            var snapshot = new CellSnapshot(this, BackgroundTaskService, AppOptions, timestamp =>
            {
                Channel!.Server.UserActionsLogger.SnapshotTaken(Channel.ChannelID, timestamp);
            });
            snapshot.Run();
        }

        protected abstract Snapshot<BitmapSource> GetFrameSnapshot();
        protected abstract void StartAudio();
        protected abstract void StopAudio();
        protected abstract void Unsubscribe();
        protected abstract void Subscribe();

        /// <summary>
        /// The playback and analytics hooks below do nothing in the base class; subclasses that
        /// support them override these.
        /// </summary>
        public virtual void NextSpeed()
        {

        }

        public virtual void PreviousSpeed()
        {

        }

        public virtual void PlayForward()
        {

        }

        public virtual void PlayBackward()
        {

        }

        public virtual void RaiseEventChanging(AnalyticsEvent ev, IReadOnlyList<AnalyticsDetectorSettings> settings)
        {

        }

        /// <summary>
        /// The base handler runs first, and then changed properties are routed to the work they
        /// require.
        /// </summary>
        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            switch (e.PropertyName)
            {
                case nameof(Channel):
                    // The previous channel's handler is detached so that a channel replaced on
                    // this cell no longer drives it.
                    if (e.OldValue is IServerChannel oldChannel)
                    {
                        oldChannel.PropertyChanged -= Channel_PropertyChanged;
                    }

                    if (e.NewValue is IServerChannel newChannel)
                    {
                        // The stored modes of the new channel become the applied modes. The
                        // Selected* properties are set in the same guarded way as in
                        // VideoModesService_SettingsChanged, so the service is not written to.
                        VideoModesSource desired = VideoModesService.FindSource(newChannel.Marker);
                        FrameRateMode = desired.FrameRateMode;
                        VideoStreamMode = desired.VideoStreamMode;

                        _updatedFromCode = true;
                        SelectedFrameRateMode = FrameRateMode;
                        SelectedVideoStreamMode = VideoStreamMode;
                        _updatedFromCode = false;

                        UpdateProcessingParameters();

                        newChannel.PropertyChanged += Channel_PropertyChanged;

                        // The handler is removed from any previous appearance manager before the
                        // reference is replaced, so only the new manager's events reach this cell.
                        if (ChannelAppearanceManager != null)
                        {
                            ChannelAppearanceManager.AppearanceChanged -= OnAppearanceChanged;
                        }

                        ChannelAppearanceManager = newChannel.CreateChannelAppearanceManager(s => { });
                        ChannelAppearanceManager.AppearanceChanged += OnAppearanceChanged;
                        // The appearance is cached because the icon and color cases below each
                        // change one part of it and keep the other.
                        _channelAppearance = ChannelAppearanceManager.GetAppearance();
                        // When the values differ, setting the icon and color raises the
                        // SelectedChannelIcon and SelectedChannelIconColor cases below, which push
                        // the appearance back through UpdateChannelAppearance.
                        SetChannelIcon(_channelAppearance);
                        SetChannelIconColor(_channelAppearance);
                    }

                    break;
                case nameof(SelectedChannelIcon):
                    // A new icon is combined with the cached color, or with the default palette
                    // color if no appearance is cached yet.
                    var currentColorForIcon = _channelAppearance?.Color ?? DefaultBrush.Color.DrawingColor();
                    var currentIcon = SelectedChannelIcon ?? ChannelIconFactory.Empty();
                    UpdateChannelAppearance(currentColorForIcon, currentIcon);
                    break;

                case nameof(SelectedChannelIconColor):
                    // A new color is combined with the cached icon, or with the empty icon if no
                    // appearance is cached.
                    var currentColorForColor = SelectedChannelIconColor.Color.DrawingColor();
                    var currentIconForColor = _channelAppearance?.Icon ?? ChannelIconFactory.Empty();
                    UpdateChannelAppearance(currentColorForColor, currentIconForColor);
                    break;

                // Each of these changes the output size, rotation or processing quality, so the
                // render parameters are recomputed.
                case nameof(OptimizePerformance):
                case nameof(CurrentImageSize):
                case nameof(Rotation):
                case nameof(IsUsingDeeperColor):
                case nameof(IsExpanded):
                    UpdateProcessingParameters();
                    break;

                case nameof(ShowDelayPlot):
                    CurrentFrame.ShowDelayPlot = ShowDelayPlot;
                    break;
                case nameof(SelectedFrameRateMode):
                    // Code-driven updates were already applied to FrameRateMode. Only a user
                    // choice is stored in the service under the channel's marker, and that
                    // requires a channel.
                    if (_updatedFromCode)
                    {
                        break;
                    }

                    FrameRateMode = SelectedFrameRateMode;
                    VideoModesService.AddOrUpdate(Channel!.Marker, FrameRateMode);

                    UpdateProcessingParameters();
                    break;

                case nameof(SelectedVideoStreamMode):
                    if (_updatedFromCode)
                    {
                        break;
                    }

                    VideoStreamMode = SelectedVideoStreamMode;
                    VideoModesService.AddOrUpdate(Channel!.Marker, VideoStreamMode);

                    UpdateProcessingParameters();
                    break;
            }
        }

        /// <summary>
        /// The appearance last read from or written to the channel appearance manager; it stays
        /// null until a channel is attached.
        /// </summary>
        ChannelAppearance? _channelAppearance = null;

        /// <summary>
        /// Does nothing until a channel has supplied a manager and an appearance. Choosing the
        /// empty icon resets the color to the default palette color. The cached appearance is
        /// changed in place and then handed to the manager.
        /// </summary>
        private void UpdateChannelAppearance(System.Drawing.Color color, ChannelIcon icon)
        {
            if (ChannelAppearanceManager == null || _channelAppearance == null)
                return;

            if (icon == ChannelIconFactory.Empty())
            {
                color = DefaultBrush.Color.DrawingColor();
            }

            _channelAppearance.Update(color, icon);
            ChannelAppearanceManager.SetAppearance(_channelAppearance);
        }

        /// <summary>
        /// Appearance changes may be raised off the UI thread, so the bound properties are set
        /// through the dispatcher. A null appearance is ignored.
        /// </summary>
        private void OnAppearanceChanged(object sender, ChannelAppearance channelAppearance)
        {
            if (channelAppearance is null)
            {
                return;
            }

            Dispatcher.BeginInvokeIfRequired(() =>
            {
                SetChannelIcon(channelAppearance);
                SetChannelIconColor(channelAppearance);
            });
        }

        private void SetChannelIcon(ChannelAppearance channelAppearance)
        {
            SelectedChannelIcon = channelAppearance.Icon;
        }

        private void SetChannelIconColor(ChannelAppearance channelAppearance)
        {
            // The color is matched against the palette brushes by value. A color that is missing,
            // or that matches no brush, falls back to the first palette brush; for example, a
            // color absent from ColorHelper.Colors selects the default.
            var color = channelAppearance.Color.SolidColorBrush()?.Color;
            var brush = ColorHelper.Colors.FirstOrDefault(x => x.Color == color) ?? DefaultBrush;
            SelectedChannelIconColor = brush;
        }

        /// <summary>
        /// Keeps the cell in step with the channel: its name goes to the VideoCell model, its
        /// rotation mode becomes the WPF Rotation, and the audio flags start or stop audio.
        /// </summary>
        private void Channel_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                VideoCell.UpdateName(Channel!.Name);
            }

            // Setting Rotation raises OnPropertyChanged, which recomputes the render parameters.
            if (e.PropertyName == nameof(IServerChannel.RotationMode))
            {
                Rotation = Channel.RotationMode.ToWpfRotation();
            }

            if (e.PropertyName == nameof(IServerChannel.HasAudio))
            {
                if (!Channel!.HasAudio)
                {
                    StopAudio();
                }
            }

            // When realtime audio goes away the request state is saved and audio is stopped. When
            // it comes back, audio is started again only if it had been requested.
            if (e.PropertyName == nameof(IServerChannel.CanRealtimeAudio))
            {
                if (Channel.CanRealtimeAudio)
                {
                    if (WasAudioEnabled)
                    {
                        StartAudio();
                    }
                }
                else
                {
                    WasAudioEnabled = IsRequestingAudio;
                    StopAudio();
                }
            }
        }

        /// <summary>
        /// Only a change in virtual PTZ availability is copied to the cell, and it also recomputes
        /// the render parameters.
        /// </summary>
        private void DigitalZoom_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DigitalZoom.IsVirtualPtzAvailable))
            {
                IsVirtualPtzAvailable = DigitalZoom.IsVirtualPtzAvailable;
                UpdateProcessingParameters();
            }
        }

        private void DigitalZoom_FieldOfViewChanged(object sender, EventArgs e)
        {
            UpdateProcessingParameters();
        }

        /// <summary>
        /// RotationMode is converted from the WPF Rotation. The size is the displayed image size
        /// multiplied by the zoom scale per axis and truncated to whole pixels; for example,
        /// 640x360 at scale 2x2 gives 1280x720, and 640.7 at scale 1 gives 640. Without a zoom the
        /// scale is 1 on both axes.
        /// </summary>
        protected void UpdateProcessingParameters()
        {
            RotationMode = Rotation.FromWpfRotation();
            var factor = DigitalZoom?.GetScaleFactor() ?? new UICommon.SizeD(1.0, 1.0);
            DesiredFrameSize = new System.Drawing.Size(
                (int)(CurrentImageSize.Width * factor.Width),
                (int)(CurrentImageSize.Height * factor.Height));
            RenderParamsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Detaches every handler attached in the constructor or on a channel change and disposes
        /// the owned helpers, then lets the base class finish closing.
        /// </summary>
        protected override Task CloseAsync()
        {
            VideoCellGlyphsObserver.Dispose();
            DebugInfoViewModel.Dispose();
            CurrentFrame.Clear();
            DigitalZoom.FieldOfViewChanged -= DigitalZoom_FieldOfViewChanged;
            DigitalZoom.PropertyChanged -= DigitalZoom_PropertyChanged;
            DigitalZoom.Dispose();
            SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged -= SnapshotCommandTag_CanExecuteChanged;

            VideoModesService.SettingsChanged -= VideoModesService_SettingsChanged;

            if (ChannelAppearanceManager != null)
            {
                ChannelAppearanceManager.AppearanceChanged -= OnAppearanceChanged;
                ChannelAppearanceManager.Dispose();
            }

            DisplaySettings.Dispose();

            return base.CloseAsync();
        }

        /// <summary>
        /// Diagnostic sources are cleared before the channel changes. Assigning Channel runs the
        /// channel case of OnPropertyChanged first, and only then are the name and rotation copied
        /// and the subclass subscription made, and only for a non-null channel.
        /// </summary>
        protected void SetChannel(IServerChannel? channel)
        {
            ClearErrorsSource();
            Channel = channel;

            if (Channel != null)
            {
                VideoCell.UpdateName(Channel.Name);
                Rotation = Channel.RotationMode.ToWpfRotation();
                Subscribe();
            }
        }

        protected void ClearErrorsSource()
        {
            DiagnosticTarget.ClearErrorsSource();
        }

        /// <summary>
        /// Each supported glyph view model is mapped to the descriptor type matching its marker and
        /// removed from the model. A null sender or any other type is ignored.
        /// </summary>
        private void RemoveGlyph(IGlyphViewModel? sender)
        {
            if (sender == null)
            {
                return;
            }

            switch (sender)
            {
                case InPinViewModel input:
                    VideoCell.RemoveGlyph(new InPinGlyphDescriptor(input.Pin.Marker));
                    break;
                case OutPinViewModel output:
                    VideoCell.RemoveGlyph(new OutPinGlyphDescriptor(output.Pin.Marker));
                    break;
                case TemperatureSensorViewModel sensor:
                    VideoCell.RemoveGlyph(new TemperatureSensorGlyphDescriptor(sensor.Sensor.Marker));
                    break;
                case ArchiveTemperatureSensorViewModel archive:
                    VideoCell.RemoveGlyph(new ArchiveTemperatureSensorGlyphDescriptor(archive.Sensor.Marker));
                    break;
            }
        }

        /// <summary>
        /// Dragging the cell itself carries the cell as data. A glyph is wrapped in drag info with
        /// a callback that, when invoked, removes that glyph from this cell. An archive sensor uses
        /// the regular temperature-sensor drag info but removes the archive descriptor. An item of
        /// any other type leaves dragInfo unchanged.
        /// </summary>
        void IDragSource.StartDrag(IDragInfo dragInfo)
        {
            switch (dragInfo.SourceItem)
            {
                case VideoCellBaseViewModel cell:
                    dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                    dragInfo.Data = this;
                    break;
                case InPinViewModel input:
                    dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                    dragInfo.Data = InPinDragInfo.CreateFrom(input.Pin,
                        info => VideoCell.RemoveGlyph(new InPinGlyphDescriptor(info.Marker)));
                    break;
                case OutPinViewModel output:
                    dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                    dragInfo.Data = OutPinDragInfo.CreateFrom(output.Pin,
                        info => VideoCell.RemoveGlyph(new OutPinGlyphDescriptor(info.Marker)));
                    break;
                case TemperatureSensorViewModel sensor:
                    dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                    dragInfo.Data = TemperatureSensorDragInfo.CreateFrom(sensor.Sensor,
                        info => VideoCell.RemoveGlyph(new TemperatureSensorGlyphDescriptor(info.Marker)));
                    break;
                case ArchiveTemperatureSensorViewModel archive:
                    dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                    dragInfo.Data = TemperatureSensorDragInfo.CreateFrom(archive.Sensor,
                        info => VideoCell.RemoveGlyph(new ArchiveTemperatureSensorGlyphDescriptor(info.Marker)));
                    break;
            }
        }

        /// <summary>
        /// No drag can start while digital zoom is active.
        /// </summary>
        bool IDragSource.CanStartDrag(IDragInfo dragInfo)
        {
            return !DigitalZoom.IsActive;
        }

        /// <summary>
        /// The remaining drag-source callbacks do nothing in this class.
        /// </summary>
        void IDragSource.Dropped(IDropInfo dropInfo) { }
        void IDragSource.DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo) { }
        void IDragSource.DragCancelled() { }
        bool IDragSource.TryCatchOccurredException(Exception exception) => true;
    }
}
