/*
 * Edits the QR-code detector settings of one analytics channel and writes every change straight
 * into that channel's QR detector settings object. OnParameterInitialized unpacks the channel,
 * save provider and frame size, copies the detector values into bindable properties and hosts a
 * ConstructorFigure in the shared plugin container. Size editing runs in three steps: an Edit
 * command adds a restricted polygon rule to Shapes and disables saving, Apply reads the drawn rule
 * back into a size and keeps min no larger than max, and Cancel removes the rule and re-enables
 * saving. Object (code) sizes are kept square in pixels using the frame aspect ratio, while target
 * sizes are stored as drawn.
 */
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleQRCodesViewModel : HttpServiceViewModel<AnalyticsModuleQRCodes, DataModel>
{
    private float _sensitivity;
    private float _threshold;
    private ImageSize _imageSize;

    private bool _isEditMinObjectSizeMode;
    private bool _isEditMaxObjectSizeMode;
    private double _maxObjWidth;
    private double _maxObjHeight;
    private double _minObjWidth;
    private double _minObjHeight;

    private ObjectClassType _targets;
    private bool _isEditMinTargetSizeMode;
    private bool _isEditMaxTargetSizeMode;
    private double _minTargetWidth;
    private double _minTargetHeight;
    private double _maxTargetWidth;
    private double _maxTargetHeight;
    private bool _detectUnrecognized;
    private TimeSpan _unrecognizedTime;
    private bool _isNeuroTrackingEnabled;


    /// <summary>
    /// Drawing surface placed in PluginContainer; it is created in OnParameterInitialized and
    /// released in Dispose, and the apply and cancel methods assume it is still present.
    /// </summary>
    private ConstructorFigure _constructorFigure;
    private ISaveSettingsProvider _saveSettingsProvider;
    /// <summary>
    /// Set on the first Dispose call so that later calls return at once.
    /// </summary>
    private bool _isDisposed;

    /// <summary>
    /// Ten fixed durations from half a second to thirty seconds; nothing in this class limits
    /// UnrecognizedTime to these values.
    /// </summary>
    public TimeSpan[] ValuesForUnrecognizedTime { get; } =
    [
        TimeSpan.FromSeconds(0.5),
        TimeSpan.FromSeconds(1),
        TimeSpan.FromSeconds(2),
        TimeSpan.FromSeconds(3),
        TimeSpan.FromSeconds(5),
        TimeSpan.FromSeconds(10),
        TimeSpan.FromSeconds(15),
        TimeSpan.FromSeconds(20),
        TimeSpan.FromSeconds(25),
        TimeSpan.FromSeconds(30)
    ];

    /// <summary>
    /// Like Threshold, Targets, DetectUnrecognized and UnrecognizedTime, a change is copied into
    /// Detector by OnPropertyChanged; the size properties are not and are written to Detector
    /// explicitly.
    /// </summary>
    public float Sensitivity
    {
        get => _sensitivity;
        set => RaisePropertyChanged(ref _sensitivity, value);
    }

    public float Threshold
    {
        get => _threshold;
        set => RaisePropertyChanged(ref _threshold, value);
    }

    /// <summary>
    /// Rules drawn on the figure; it is bound two-way to the figure's ShapesProperty once the
    /// figure has loaded.
    /// </summary>
    public ObservableCollection<ShapeRule> Shapes { get; set; } = [];


    public ImageSize ImageSize
    {
        get => _imageSize;
        set => RaisePropertyChanged(ref _imageSize, value);
    }

    public bool IsEditMinObjectSizeMode
    {
        get => _isEditMinObjectSizeMode;
        set => RaisePropertyChanged(ref _isEditMinObjectSizeMode, value);
    }

    public bool IsEditMaxObjectSizeMode
    {
        get => _isEditMaxObjectSizeMode;
        set => RaisePropertyChanged(ref _isEditMaxObjectSizeMode, value);
    }

    public double MaxObjWidth
    {
        get => _maxObjWidth;
        set => RaisePropertyChanged(ref _maxObjWidth, value);
    }

    public double MaxObjHeight
    {
        get => _maxObjHeight;
        set => RaisePropertyChanged(ref _maxObjHeight, value);
    }

    public double MinObjWidth
    {
        get => _minObjWidth;
        set => RaisePropertyChanged(ref _minObjWidth, value);
    }

    public double MinObjHeight
    {
        get => _minObjHeight;
        set => RaisePropertyChanged(ref _minObjHeight, value);
    }

    public ObjectClassType Targets
    {
        get => _targets;
        set => RaisePropertyChanged(ref _targets, value);
    }

    public bool IsEditMinTargetSizeMode
    {
        get => _isEditMinTargetSizeMode;
        set => RaisePropertyChanged(ref _isEditMinTargetSizeMode, value);
    }

    public bool IsEditMaxTargetSizeMode
    {
        get => _isEditMaxTargetSizeMode;
        set => RaisePropertyChanged(ref _isEditMaxTargetSizeMode, value);
    }

    public double MinTargetWidth
    {
        get => _minTargetWidth;
        set => RaisePropertyChanged(ref _minTargetWidth, value);
    }

    public double MinTargetHeight
    {
        get => _minTargetHeight;
        set => RaisePropertyChanged(ref _minTargetHeight, value);
    }

    public double MaxTargetWidth
    {
        get => _maxTargetWidth;
        set => RaisePropertyChanged(ref _maxTargetWidth, value);
    }

    public double MaxTargetHeight
    {
        get => _maxTargetHeight;
        set => RaisePropertyChanged(ref _maxTargetHeight, value);
    }

    public bool DetectUnrecognized
    {
        get => _detectUnrecognized;
        set => RaisePropertyChanged(ref _detectUnrecognized, value);
    }

    public TimeSpan UnrecognizedTime
    {
        get => _unrecognizedTime;
        set => RaisePropertyChanged(ref _unrecognizedTime, value);
    }

    /// <summary>
    /// Set only from the channel's Analyse.NeuroTracking during initialisation; it decides whether
    /// Targets shows the detector's classes.
    /// </summary>
    public bool IsNeuroTrackingEnabled
    {
        get => _isNeuroTrackingEnabled;
        private set => RaisePropertyChanged(ref _isNeuroTrackingEnabled, value);
    }

    /// <summary>
    ///     Запросить редактирование размера
    /// </summary>
    public CommandHandler EditMaxObjectSizeCommand { get; }

    /// <summary>
    ///     Запросить редактирование размера
    /// </summary>
    public CommandHandler EditMinObjectSizeCommand { get; }

    /// <summary>
    ///     Отменить редактирование размера
    /// </summary>
    public CommandHandler CancelEditMinObjectSizeCommand { get; }

    /// <summary>
    ///     Принять размеры
    /// </summary>
    public CommandHandler ApplyEditMinObjectSizeCommand { get; }

    /// <summary>
    ///     Отменить редактирование размера
    /// </summary>
    public CommandHandler CancelEditMaxObjectSizeCommand { get; }

    /// <summary>
    ///     Принять размеры
    /// </summary>
    public CommandHandler ApplyEditMaxObjectSizeCommand { get; }

    public CommandHandler EditMaxTargetSizeCommand { get; }

    public CommandHandler EditMinTargetSizeCommand { get; }

    public CommandHandler CancelEditMinTargetSizeCommand { get; }

    public CommandHandler ApplyEditMinTargetSizeCommand { get; }

    public CommandHandler CancelEditMaxTargetSizeCommand { get; }

    public CommandHandler ApplyEditMaxTargetSizeCommand { get; }

    /// <summary>
    ///     Информация о канале с тревожными областями
    /// </summary>
    public ChannelInfo ChannelInfo { get; set; }

    /// <summary>
    /// Container owned by AnalyticsModuleCommonViewModel; this class fills it with its figure and
    /// empties it on Dispose.
    /// </summary>
    private ContentControl PluginContainer => AnalyticsModuleCommonViewModel.PluginContainer;
    /// <summary>
    /// Looked up on every access through ChannelInfo, so it works only after OnParameterInitialized
    /// has set ChannelInfo; First throws if the channel has no QRCodes detector entry.
    /// </summary>
    private QRDetectorSettings Detector => (QRDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.QRCodes).Value;

    /// <summary>
    /// The four Edit commands share one can-execute rule, while Apply and Cancel commands have no
    /// condition.
    /// </summary>
    public AnalyticsModuleQRCodesViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        EditMaxObjectSizeCommand = new CommandHandler(EditMaxObjectSize, CanEditSize());
        EditMinObjectSizeCommand = new CommandHandler(EditMinObjectSize, CanEditSize());
        CancelEditMinObjectSizeCommand = new CommandHandler(CancelEditMinObjectSize);
        CancelEditMaxObjectSizeCommand = new CommandHandler(CancelEditMaxObjectSize);
        ApplyEditMinObjectSizeCommand = new CommandHandler(ApplyEditMinObjectSize);
        ApplyEditMaxObjectSizeCommand = new CommandHandler(ApplyEditMaxObjectSize);

        EditMaxTargetSizeCommand = new CommandHandler(EditMaxTargetSize, CanEditSize());
        EditMinTargetSizeCommand = new CommandHandler(EditMinTargetSize, CanEditSize());
        CancelEditMinTargetSizeCommand = new CommandHandler(CancelEditMinTargetSize);
        CancelEditMaxTargetSizeCommand = new CommandHandler(CancelEditMaxTargetSize);
        ApplyEditMinTargetSizeCommand = new CommandHandler(ApplyEditMinTargetSize);
        ApplyEditMaxTargetSizeCommand = new CommandHandler(ApplyEditMaxTargetSize);
    }

    /// <summary>
    /// Returns a delegate rather than a value, so it is evaluated again on each CanExecute query.
    /// Every Edit command is disabled while any of the four edit modes is on, which allows only one
    /// editing rule at a time.
    /// </summary>
    private Func<bool> CanEditSize() => () => !IsEditMinObjectSizeMode &&
                                              !IsEditMaxObjectSizeMode &&
                                              !IsEditMinTargetSizeMode &&
                                              !IsEditMaxTargetSizeMode;

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();

        // Parameter must hold exactly this three-item tuple; any other type makes the cast throw.
        var (channelInfo, saveProvider, imageSize) = ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;

        ChannelInfo = channelInfo;
        _saveSettingsProvider = saveProvider;
        // Saving is allowed until a size edit begins.
        _saveSettingsProvider.IsSaveBtnEnabled = true;

        // The detector values are copied into the properties here, so OnPropertyChanged writes the
        // same values straight back into Detector.
        Sensitivity = Detector.Sensitivity;
        Threshold = Detector.Threshold;

        MinObjWidth = Detector.MinSize.Width;
        MinObjHeight = Detector.MinSize.Height;
        MaxObjWidth = Detector.MaxSize.Width;
        MaxObjHeight = Detector.MaxSize.Height;
        MinTargetWidth = Detector.MinTargetSize.Width;
        MinTargetHeight = Detector.MinTargetSize.Height;
        MaxTargetWidth = Detector.MaxTargetSize.Width;
        MaxTargetHeight = Detector.MaxTargetSize.Height;
        IsNeuroTrackingEnabled = ChannelInfo.AnalyticsChannel.Analytics.Analyse.NeuroTracking;
        // Without neuro tracking the target classes are shown as Unclassified (any), whatever the detector
        // stores.
        Targets = IsNeuroTrackingEnabled ? Detector.Targets : ObjectClassType.Unclassified;
        DetectUnrecognized = Detector.DetectUnrecognized;
        UnrecognizedTime = Detector.UnrecognizedTime;
        // Subscribed here and removed in Dispose.
        _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;

        ImageSize = imageSize;
        // While the frame size is still zero the stored sizes are kept until the size change
        // handler runs InitSizes.
        if (ImageSize.Width > 0 && ImageSize.Height > 0)
            InitSizes();

        // Later frame size changes run InitSizes again and resize the figure.
        ImageSize.SizeChanged += ImageSizeOnSizeChanged;
        // A 256 by 256 fallback is used while the frame size is unknown; ImageSizeOnSizeChanged
        // sets the real size later.
        _constructorFigure = new ConstructorFigure
        {
            Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
            Height = ImageSize.Height > 0 ? ImageSize.Height : 256
        };

        // Bindings to the figure are set only after it has loaded, which happens once it is placed
        // in the container on the next line.
        _constructorFigure.Loaded += ConstructorFigureOnLoaded;
        PluginContainer.Content = _constructorFigure;
    }

    /// <summary>
    /// Fits the stored object sizes to the current frame ratio and writes them to Detector. The min
    /// size is recomputed first and max is raised to it if smaller; then max is recomputed and min
    /// is lowered to it if larger, so min height never exceeds max height afterwards.
    /// </summary>
    private void InitSizes()
    {
        SetRatioMinSize();
        Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);

        if (MinObjHeight > MaxObjHeight)
        {
            MaxObjHeight = MinObjHeight;
            MaxObjWidth = MinObjWidth;
            Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
        }

        SetRatioMaxSize();
        Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);

        if (MaxObjHeight < MinObjHeight)
        {
            MinObjHeight = MaxObjHeight;
            MinObjWidth = MaxObjWidth;

            Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);
        }
    }

    /// <summary>
    /// Makes the min object size square in pixels. With no shape, the stored height (landscape) or
    /// width (portrait and square) is kept and the other side is derived; with a shape, that side
    /// comes from the drawn rule, capped at 1. For a 1600 by 900 frame the ratio is about 1.78, so
    /// a height of 0.2 gives a width of 0.2 / 1.78 = 0.1125, which is 180 px on each side.
    /// </summary>
    private void SetRatioMinSize(ShapeRule shape = null)
    {
        // A zero frame height gives ratio 1, which avoids dividing by zero.
        var ratio = Math.Abs(ImageSize.Height) < double.Epsilon ? 1 : ImageSize.Width / ImageSize.Height;
        if (ratio > 1)
        {
            if (shape is not null)
                MinObjHeight = Math.Min(shape.GetRestrictedHeight(), 1);
            MinObjWidth = ratio < double.Epsilon ? 1 : Math.Max(0, Math.Min(MinObjHeight / ratio, 1));
        }
        else
        {
            if (shape is not null)
                MinObjWidth = Math.Min(shape.GetRestrictedWidth(), 1);
            // In this branch ratio is at most 1, so width times ratio cannot exceed width; a frame
            // with zero width gives ratio 0 and therefore height 1.
            MinObjHeight = ratio < double.Epsilon ? 1 : Math.Max(0, Math.Min(MinObjWidth * ratio, 1));
        }
    }

    /// <summary>
    /// Same rule as SetRatioMinSize, applied to MaxObjWidth and MaxObjHeight.
    /// </summary>
    private void SetRatioMaxSize(ShapeRule shape = null)
    {
        var ratio = Math.Abs(ImageSize.Height) < double.Epsilon ? 1 : ImageSize.Width / ImageSize.Height;
        if (ratio > 1)
        {
            if (shape is not null)
                MaxObjHeight = Math.Min(shape.GetRestrictedHeight(), 1);
            MaxObjWidth = ratio < double.Epsilon ? 1 : Math.Max(0, Math.Min(MaxObjHeight / ratio, 1));
        }
        else
        {
            if (shape is not null)
                MaxObjWidth = Math.Min(shape.GetRestrictedWidth(), 1);
            MaxObjHeight = ratio < double.Epsilon ? 1 : Math.Max(0, Math.Min(MaxObjWidth * ratio, 1));
        }
    }

    /// <summary>
    /// Closes any open object-size edit first so that its rule is removed and saving is re-enabled,
    /// then detaches every handler that OnParameterInitialized and ConstructorFigureOnLoaded
    /// attached and empties the container.
    /// </summary>
    public override void Dispose()
    {
        if (_isDisposed)
            return;
        _isDisposed = true;
        try
        {
            base.Dispose();

            if (IsEditMaxObjectSizeMode)
                CancelEditMaxObjectSize();

            if (IsEditMinObjectSizeMode)
                CancelEditMinObjectSize();

            if (_constructorFigure is not null)
            {
                BindingOperations.ClearAllBindings(_constructorFigure);
                _constructorFigure.Loaded -= ConstructorFigureOnLoaded;
                if (_constructorFigure.Shapes is not null)
                    _constructorFigure.Shapes.CollectionChanged -= ShapesOnCollectionChanged2;

                _constructorFigure = null;
            }

            Shapes.Clear();
            PluginContainer.Content = null;

            ImageSize.SizeChanged -= ImageSizeOnSizeChanged;
            _saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Before a save, an open object-size edit is cancelled and its unapplied rectangle dropped, so
    /// only applied sizes are in Detector.
    /// </summary>
    private void SaveSettingsProviderOnSaveSettings(object sender, EventArgs eventArgs)
    {
        if (IsEditMaxObjectSizeMode)
            CancelEditMaxObjectSize();

        if (IsEditMinObjectSizeMode)
            CancelEditMinObjectSize();
    }

    /// <summary>
    /// A change that leaves either side at zero is ignored, so the stored sizes are not fitted to a
    /// degenerate ratio.
    /// </summary>
    private void ImageSizeOnSizeChanged(object sender, EventArgs e)
    {
        if (Math.Abs(_imageSize.Width) < double.Epsilon || Math.Abs(_imageSize.Height) < double.Epsilon)
            return;

        InitSizes();

        if (_constructorFigure is not null)
        {
            _constructorFigure.Width = ImageSize.Width;
            _constructorFigure.Height = ImageSize.Height;
        }
    }

    /// <summary>
    /// Pushes scalar settings into Detector after the base notification, and refreshes the Edit
    /// commands whenever an edit mode flag changes.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(Sensitivity):
                Detector.Sensitivity = Sensitivity;
                break;
            case nameof(Threshold):
                Detector.Threshold = Threshold;
                break;
            case nameof(IsEditMinObjectSizeMode):
            case nameof(IsEditMaxObjectSizeMode):
            case nameof(IsEditMinTargetSizeMode):
            case nameof(IsEditMaxTargetSizeMode):
                RaiseEditCommands();
                break;
            case nameof(Targets):
                Detector.Targets = Targets;
                break;
            case nameof(DetectUnrecognized):
                Detector.DetectUnrecognized = DetectUnrecognized;
                break;
            case nameof(UnrecognizedTime):
                Detector.UnrecognizedTime = UnrecognizedTime;
                break;
        }
    }

    /// <summary>
    /// Makes bound controls query CanEditSize again so that the Edit buttons follow the current
    /// modes.
    /// </summary>
    private void RaiseEditCommands()
    {
        EditMinObjectSizeCommand.RaiseCanExecuteChanged();
        EditMaxObjectSizeCommand.RaiseCanExecuteChanged();
        EditMinTargetSizeCommand.RaiseCanExecuteChanged();
        EditMaxTargetSizeCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Binds the figure's Shapes to this Shapes in two-way mode and starts listening for removals
    /// made on the figure.
    /// </summary>
    private void ConstructorFigureOnLoaded(object sender, RoutedEventArgs e)
    {
        var binding = new Binding
        {
            Mode = BindingMode.TwoWay,
            Source = this,
            Path = new PropertyPath("Shapes"),
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        };

        BindingOperations.SetBinding(_constructorFigure, ConstructorFigure.ShapesProperty, binding);

        _constructorFigure.Shapes.CollectionChanged += ShapesOnCollectionChanged2;
    }

    /// <summary>
    /// Only removals are mirrored: the first removed rule is also taken out of the view model's
    /// Shapes. Add, Replace, Move and Reset are ignored, and any other action throws.
    /// </summary>
    private void ShapesOnCollectionChanged2(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                break;
            case NotifyCollectionChangedAction.Remove:
                var oldItem = (ShapeRule)e.OldItems[0];
                Shapes.Remove(oldItem);
                break;
            case NotifyCollectionChangedAction.Replace:
                break;
            case NotifyCollectionChangedAction.Move:
                break;
            case NotifyCollectionChangedAction.Reset:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// UpdateRules runs first so that the restricted width and height match the drawn rule. The
    /// editing rule is the polygon that is restricted and cannot be deleted, and First throws if it
    /// is absent. Target sizes are taken as drawn, with no ratio correction, and min is lowered to
    /// max when needed.
    /// </summary>
    private void ApplyEditMaxTargetSize()
    {
        _constructorFigure.UpdateRules();
        var shape = _constructorFigure.Shapes.First(sh => sh is {IsPolygon: true, IsRestricted: true, CanBeDeleted: false});

        MaxTargetWidth = shape.GetRestrictedWidth();
        MaxTargetHeight = shape.GetRestrictedHeight();
        Detector.MaxTargetSize = GeometryHelper.ToAnalyticsSize(MaxTargetWidth, MaxTargetHeight);

        if (MaxTargetHeight < MinTargetHeight)
        {
            MinTargetHeight = MaxTargetHeight;
            MinTargetWidth = MaxTargetWidth;

            Detector.MinTargetSize = GeometryHelper.ToAnalyticsSize(MinTargetWidth, MinTargetHeight);
        }
        // Clears the mode flag, removes the rule and re-enables saving, which ends the edit.
        CancelEditMaxTargetSize();
    }

    /// <summary>
    /// Mirror of ApplyEditMaxTargetSize: it stores the drawn min target size and raises max to it
    /// when max is smaller.
    /// </summary>
    private void ApplyEditMinTargetSize()
    {
        _constructorFigure.UpdateRules();
        var shape = _constructorFigure.Shapes.First(sh => sh is { IsPolygon: true, IsRestricted: true, CanBeDeleted: false});

        MinTargetWidth = shape.GetRestrictedWidth();
        MinTargetHeight = shape.GetRestrictedHeight();
        Detector.MinTargetSize = GeometryHelper.ToAnalyticsSize(MinTargetWidth, MinTargetHeight);

        if (MinTargetHeight > MaxTargetHeight)
        {
            MaxTargetHeight = MinTargetHeight;
            MaxTargetWidth = MinTargetWidth;

            Detector.MaxTargetSize = GeometryHelper.ToAnalyticsSize(MaxTargetWidth, MaxTargetHeight);
        }
        CancelEditMinTargetSize();
    }

    private void CancelEditMaxTargetSize()
    {
        IsEditMaxTargetSizeMode = false;
        CancelEditSizeCommon();
    }

    private void CancelEditMinTargetSize()
    {
        IsEditMinTargetSizeMode = false;
        CancelEditSizeCommon();
    }

    /// <summary>
    /// A zero height is replaced by 0.05 so that the rectangle is visible; the width is passed
    /// unchanged.
    /// </summary>
    private void EditMinTargetSize()
    {
        if (Math.Abs(MinTargetHeight) < double.Epsilon) MinTargetHeight = 0.05;
        IsEditMinTargetSizeMode = true;
        StartEditSizeCommon(MinTargetWidth, MinTargetHeight, "Минимальный размер объекта");
    }

    /// <summary>
    /// A zero height is replaced by 0.1, twice the default used for the min target.
    /// </summary>
    private void EditMaxTargetSize()
    {
        if (Math.Abs(MaxTargetHeight) < double.Epsilon) MaxTargetHeight = 0.1;
        IsEditMaxTargetSizeMode = true;
        StartEditSizeCommon(MaxTargetWidth, MaxTargetHeight, "Максимальный размер объекта");
    }

    private void CancelEditMaxObjectSize()
    {
        IsEditMaxObjectSizeMode = false;
        CancelEditSizeCommon();
    }

    private void CancelEditMinObjectSize()
    {
        IsEditMinObjectSizeMode = false;
        CancelEditSizeCommon();
    }

    /// <summary>
    /// Passing ratio 1 draws the rule as a pixel square and sets its AspectRatio, unlike the target
    /// edits.
    /// </summary>
    private void EditMaxObjectSize()
    {
        IsEditMaxObjectSizeMode = true;
        StartEditSizeCommon(MaxObjWidth, MaxObjHeight, "Максимальный размер кода", 1);
    }

    private void EditMinObjectSize()
    {
        IsEditMinObjectSizeMode = true;
        StartEditSizeCommon(MinObjWidth, MinObjHeight, "Минимальный размер кода", 1);
    }

    /// <summary>
    /// Uses the drawn rule through SetRatioMaxSize, so the frame's longer dimension comes from the
    /// drawing and the other is derived. For example, on a 1600 by 900 frame a drawn height of 0.3
    /// gives a width of about 0.169.
    /// </summary>
    private void ApplyEditMaxObjectSize()
    {
        _constructorFigure.UpdateRules();
        var shape = _constructorFigure.Shapes.First(sh => sh is {IsPolygon: true, IsRestricted: true, CanBeDeleted: false});
        SetRatioMaxSize(shape);
        Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);

        if (MaxObjHeight < MinObjHeight)
        {
            MinObjHeight = MaxObjHeight;
            MinObjWidth = MaxObjWidth;

            Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);
        }

        CancelEditMaxObjectSize();
    }

    /// <summary>
    /// Mirror of ApplyEditMaxObjectSize for the min size, raising max when min is larger.
    /// </summary>
    private void ApplyEditMinObjectSize()
    {
        _constructorFigure.UpdateRules();
        var shape = _constructorFigure.Shapes.First(sh => sh is { IsPolygon: true, IsRestricted: true, CanBeDeleted: false });
        SetRatioMinSize(shape);
        Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);

        if (MinObjHeight > MaxObjHeight)
        {
            MaxObjHeight = MinObjHeight;
            MaxObjWidth = MinObjWidth;
            Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
        }

        CancelEditMinObjectSize();
    }

    /// <summary>
    /// Undoes StartEditSizeCommon: saving is enabled again and the editing rule is removed from the
    /// view model's Shapes; First throws if no such rule exists.
    /// </summary>
    private void CancelEditSizeCommon()
    {
        _saveSettingsProvider.IsSaveBtnEnabled = true;
        var rule = _constructorFigure.Shapes.First(sh => sh is {IsPolygon: true, IsRestricted: true, CanBeDeleted: false});
        Shapes.Remove(rule);
    }

    /// <summary>
    /// Adds a rule centred in the frame, with coordinates relative to frame size from 0 to 1, and
    /// disables saving while it is edited. With no ratio the rectangle uses width and height as
    /// given, so 0.2 by 0.1 starts at (0.4, 0.45).
    /// </summary>
    private void StartEditSizeCommon(double width, double height, string shapeHint, float? ratio = null)
    {
        _saveSettingsProvider.IsSaveBtnEnabled = false;
        double relativeW;
        double relativeH;
        double relativeX;
        double relativeY;
        double aspectRatio;

        if (ratio is null)
        {
            relativeW = width;
            relativeH = height;
            relativeX = (1 - width) / 2;
            relativeY = (1 - height) / 2;
            aspectRatio = 1;
        }
        else
        {
            // Both sides start from height, and the x extent is divided by aspectRatio so that the
            // rule is square in pixels.
            relativeW = height;
            relativeH = height;
            aspectRatio = Math.Abs(ImageSize.Height) < double.Epsilon ? 1 : ImageSize.Width / ImageSize.Height;
            relativeY = (1 - height) / 2;
            // Keeps the square centred horizontally. For 1600 by 900 and height 0.2: y = 0.4, x =
            // 0.4 / 1.78 + 700 / 1600 / 2 = 0.225 + 0.219 = 0.444, the x extent is 0.1125, and the
            // centre is 0.5.
            relativeX = relativeY / aspectRatio + (ImageSize.Width - ImageSize.Height) / ImageSize.Width / 2;
        }

        // The new ID is one more than the last rule's ID, or 0 when Shapes is empty.
        int newId = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;

        var shape = new ShapeRule(newId, shapeHint, true, true, false,
            [
                new Point(relativeX, relativeY),
                new Point(relativeX + relativeW / aspectRatio, relativeY),
                new Point(relativeX + relativeW / aspectRatio, relativeY + relativeH),
                new Point(relativeX, relativeY + relativeH)
            ])
        {
            AspectRatio = ratio
        };
        Shapes.Add(shape);
    }
}
