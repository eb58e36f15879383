/*
 * Backs the plate detector settings panel for one channel's analytics. It reads the plate detector
 * entry from the channel's analytics configuration, exposes its values as bindable properties and
 * writes every change back. Sensitivity, threshold and the size limits are set on the detector
 * object in place. Targets, not-found detection, plate kinds and direction instead replace the
 * detector entry with a new copy. Size limits are edited on screen: an edit command adds a centred
 * rectangle to Shapes, which is bound to a ConstructorFigure shown in the shared plugin container,
 * and apply reads the rectangle back before leaving the edit mode. OnParameterInitialized must run
 * first, because it supplies the channel, save provider and image size that most members rely on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using JetBrains.Annotations;
using RendaTra;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using Newtonsoft.Json.Linq;
using ConstructorFigure = RendaTra.ConstructorFigure;
using Point = System.Windows.Point;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public class AnalyticsModulePlateControlViewModel
    : HttpServiceViewModel<View.EditChannelModules.Module.AnalyticsModulePlateControl, DataModel>
{
    /// <summary>
    /// Comes from the initialization parameter and is null until OnParameterInitialized runs. Its
    /// save button is switched off while a size edit is open and back on when the edit ends, and
    /// its SaveSettings event closes any open edit.
    /// </summary>
    private ISaveSettingsProvider _saveSettingsProvider;
    private float _sensitivity;
    private float _threshold;
    /// <summary>
    /// Created in OnParameterInitialized and placed in PluginContainer. Its Shapes are bound to
    /// this model's Shapes once it loads, and Dispose sets it back to null.
    /// </summary>
    private ConstructorFigure _constructorFigure;
    private ImageSize _imageSize;
    /// <summary>
    /// The edit commands run only while CanEditSizes is true, which needs all four edit-mode flags
    /// to be false, so entering one mode blocks the others.
    /// </summary>
    private bool _isEditMinPlateSizeMode;
    private bool _isEditMaxPlateSizeMode;
    /// <summary>
    /// Sizes are treated as fractions of the frame, since StartEditSizeCommon centres a rectangle
    /// with (1 - size) / 2.
    /// </summary>
    private double _maxPlateSizeWidth;
    private double _maxPlateSizeHeight;
    private double _minPlateSizeWidth;
    private double _minPlateSizeHeight;
    private bool _isNeuroTrackingEnabled;
    private ObjectClassType _targets;
    private bool _isEditMinObjSizeMode;
    private bool _isEditMaxObjSizeMode;
    private double _minObjWidth;
    private double _minObjHeight;
    private double _maxObjWidth;
    private double _maxObjHeight;
    private bool _detectNotfound;
    private double _notFoundSeconds;
    private PlateKind _targetPlateKinds;
    private bool _detectDirection;
    /// <summary>
    /// Makes the teardown in Dispose run only once.
    /// </summary>
    private bool _isDisposed;

    public ChannelInfo ChannelInfo { get; set; }

    private static ContentControl PluginContainer => AnalyticsModuleCommonViewModel.PluginContainer;

    /// <summary>
    /// Looked up again on every access, so after CopyDetector stores a replacement the next read
    /// returns it. First throws InvalidOperationException when the channel has no Plate entry, and
    /// the cast expects that entry to be PlateDetectorSettings.
    /// </summary>
    private PlateDetectorSettings Detector
        => (PlateDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.Plate).Value;

    /// <summary>
    /// A change is written into Detector.Sensitivity by OnPropertyChanged.
    /// </summary>
    public float Sensitivity
    {
        get => _sensitivity;
        set => RaisePropertyChanged(ref _sensitivity, value, nameof(Sensitivity));
    }

    /// <summary>
    /// A change is written into Detector.Threshold by OnPropertyChanged.
    /// </summary>
    public float Threshold
    {
        get => _threshold;
        set => RaisePropertyChanged(ref _threshold, value, nameof(Threshold));
    }

    public ImageSize ImageSize
    {
        get => _imageSize;
        // CanEditSizes is raised as well, because it depends on ImageSize being non-null.
        set
        {
            RaisePropertyChanged(ref _imageSize, value, nameof(ImageSize));
            OnPropertyChanged(nameof(CanEditSizes));
        }
    }

    public CommandHandler EditMaxPlateSizeCommand { get; }
    public CommandHandler EditMinPlateSizeCommand { get; }
    public CommandHandler CancelEditMinPlateSizeCommand { get; }
    public CommandHandler ApplyEditMinPlateSizeCommand { get; }
    public CommandHandler CancelEditMaxPlateSizeCommand { get; }
    public CommandHandler ApplyEditMaxPlateSizeCommand { get; }
    public CommandHandler EditMaxObjSizeCommand { get; }
    public CommandHandler EditMinObjSizeCommand { get; }
    public CommandHandler CancelEditMinObjSizeCommand { get; }
    public CommandHandler ApplyEditMinObjSizeCommand { get; }
    public CommandHandler CancelEditMaxObjSizeCommand { get; }
    public CommandHandler ApplyEditMaxObjSizeCommand { get; }
    
    /// <summary>
    /// Has no backing field. Each property it reads raises CanEditSizes by hand, and
    /// OnPropertyChanged then makes the four edit commands query it again.
    /// </summary>
    public bool CanEditSizes =>
        ImageSize != null
        && !IsEditMinPlateSizeMode
        && !IsEditMaxPlateSizeMode
        && !IsEditMinObjSizeMode
        && !IsEditMaxObjSizeMode;

    public bool IsEditMinPlateSizeMode
    {
        get => _isEditMinPlateSizeMode;
        set
        {
            RaisePropertyChanged(ref _isEditMinPlateSizeMode, value, nameof(IsEditMinPlateSizeMode));
            OnPropertyChanged(nameof(CanEditSizes));
        }
    }

    public bool IsEditMaxPlateSizeMode
    {
        get => _isEditMaxPlateSizeMode;
        set
        {
            RaisePropertyChanged(ref _isEditMaxPlateSizeMode, value, nameof(IsEditMaxPlateSizeMode));
            OnPropertyChanged(nameof(CanEditSizes));
        }
    }

    public double MaxPlateSizeWidth
    {
        get => _maxPlateSizeWidth;
        set => RaisePropertyChanged(ref _maxPlateSizeWidth, value, nameof(MaxPlateSizeWidth));
    }

    public double MaxPlateSizeHeight
    {
        get => _maxPlateSizeHeight;
        set => RaisePropertyChanged(ref _maxPlateSizeHeight, value, nameof(MaxPlateSizeHeight));
    }

    public double MinPlateSizeWidth
    {
        get => _minPlateSizeWidth;
        set => RaisePropertyChanged(ref _minPlateSizeWidth, value, nameof(MinPlateSizeWidth));
    }

    public double MinPlateSizeHeight
    {
        get => _minPlateSizeHeight;
        set => RaisePropertyChanged(ref _minPlateSizeHeight, value, nameof(MinPlateSizeHeight));
    }

    public bool IsNeuroTrackingEnabled
    {
        get => _isNeuroTrackingEnabled;
        // Set once, in OnParameterInitialized, from the channel's Analyse.NeuroTracking flag.
        private set => RaisePropertyChanged(ref _isNeuroTrackingEnabled, value, nameof(IsNeuroTrackingEnabled));
    }

    public ObjectClassType Targets
    {
        get => _targets;
        set => RaisePropertyChanged(ref _targets, value, nameof(Targets));
    }

    public bool IsEditMinObjSizeMode
    {
        get => _isEditMinObjSizeMode;
        set
        {
            RaisePropertyChanged(ref _isEditMinObjSizeMode, value, nameof(IsEditMinObjSizeMode));
            OnPropertyChanged(nameof(CanEditSizes));
        }
    }

    public bool IsEditMaxObjSizeMode
    {
        get => _isEditMaxObjSizeMode;
        set
        {
            RaisePropertyChanged(ref _isEditMaxObjSizeMode, value, nameof(IsEditMaxObjSizeMode));
            OnPropertyChanged(nameof(CanEditSizes));
        }
    }

    public double MinObjWidth
    {
        get => _minObjWidth;
        set => RaisePropertyChanged(ref _minObjWidth, value, nameof(MinObjWidth));
    }

    public double MinObjHeight
    {
        get => _minObjHeight;
        set => RaisePropertyChanged(ref _minObjHeight, value, nameof(MinObjHeight));
    }

    public double MaxObjWidth
    {
        get => _maxObjWidth;
        set => RaisePropertyChanged(ref _maxObjWidth, value, nameof(MaxObjWidth));
    }

    public double MaxObjHeight
    {
        get => _maxObjHeight;
        set => RaisePropertyChanged(ref _maxObjHeight, value, nameof(MaxObjHeight));
    }

    public bool DetectNotfound
    {
        get => _detectNotfound;
        set => RaisePropertyChanged(ref _detectNotfound, value, nameof(DetectNotfound));
    }

    /// <summary>
    /// OnPropertyChanged rounds this value to one decimal before passing it to the detector.
    /// </summary>
    public double NotFoundSeconds
    {
        get => _notFoundSeconds;
        set => RaisePropertyChanged(ref _notFoundSeconds, value, nameof(NotFoundSeconds));
    }

    public PlateKind TargetPlateKinds
    {
        get => _targetPlateKinds;
        set => RaisePropertyChanged(ref _targetPlateKinds, value, nameof(TargetPlateKinds));
    }

    /// <summary>
    /// A new list is built on every read, offering only these two kinds for selection.
    /// </summary>
    public static IEnumerable<PlateKind> AvailablePlateKinds => new List<PlateKind>
    {
        PlateKind.RusOneline, PlateKind.RusTwolines
    };

    public bool DetectDirection
    {
        get => _detectDirection;
        set => RaisePropertyChanged(ref _detectDirection, value, nameof(DetectDirection));
    }
    
    /// <summary>
    /// StartEditSizeCommon adds edit rectangles here and the cancel paths remove them. The figure's
    /// collection change handler also mirrors removals into it.
    /// </summary>
    public ObservableCollection<ShapeRule> Shapes { get; } = new ObservableCollection<ShapeRule>();

    public AnalyticsModulePlateControlViewModel(AnalyticServiceHttp httpService)
        : base(httpService)
    {
        // Edit commands are enabled through CanEditSizes. Cancel and apply commands pass null as
        // their predicate.
        EditMaxPlateSizeCommand = new CommandHandler(MaxPlateSize, () => CanEditSizes);
        EditMinPlateSizeCommand = new CommandHandler(MinPlateSize, () => CanEditSizes);
        CancelEditMinPlateSizeCommand = new CommandHandler(CancelEditMinPlateSize, null);
        CancelEditMaxPlateSizeCommand = new CommandHandler(CancelEditMaxPlateSize, null);
        ApplyEditMinPlateSizeCommand = new CommandHandler(ApplyEditMinPlateSize, null);
        ApplyEditMaxPlateSizeCommand = new CommandHandler(ApplyEditMaxPlateSize, null);
        EditMaxObjSizeCommand = new CommandHandler(EditMaxObjSize, () => CanEditSizes);
        EditMinObjSizeCommand = new CommandHandler(EditMinObjSize, () => CanEditSizes);
        CancelEditMinObjSizeCommand = new CommandHandler(CancelEditMinObjSize, null);
        CancelEditMaxObjSizeCommand = new CommandHandler(CancelEditMaxObjSize, null);
        ApplyEditMinObjSizeCommand = new CommandHandler(ApplyEditMinObjSize, null);
        ApplyEditMaxObjSizeCommand = new CommandHandler(ApplyEditMaxObjSize, null);
    }

    private void CancelEditMaxPlateSize()
    {
        CancelEditMaxPlate();
    }

    private void CancelEditMinPlateSize()
    {
        CancelEditMinPlate();
    }

    /// <summary>
    /// Leaves max plate edit mode, turns saving back on and removes the edit rectangle. The apply
    /// path also ends here. First throws if the figure holds no shape that matches the predicate.
    /// </summary>
    private void CancelEditMaxPlate()
    {
        IsEditMaxPlateSizeMode = false;
        _saveSettingsProvider.IsSaveBtnEnabled = true;

        // Searched in the figure's collection rather than in Shapes. Every apply and cancel path
        // uses the same predicate to find the edit rectangle.
        ShapeRule restrictedShape = _constructorFigure.Shapes
            .First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

        Shapes.Remove(restrictedShape);
    }

    private void CancelEditMinPlate()
    {
        IsEditMinPlateSizeMode = false;
        _saveSettingsProvider.IsSaveBtnEnabled = true;
        ShapeRule restrictedShape = _constructorFigure.Shapes
            .First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

        Shapes.Remove(restrictedShape);
    }

    /// <summary>
    /// A zero height becomes 0.2 so the rectangle starts with a visible height, and the width is
    /// used as it is. For example, width 0.4 with height 0 gives a 0.4 by 0.2 rectangle at left
    /// 0.3, top 0.4. The mode flag is set before the shape is added, which turns CanEditSizes off
    /// and disables all four edit commands.
    /// </summary>
    private void MaxPlateSize()
    {
        if(Math.Abs(MaxPlateSizeHeight) < double.Epsilon)
            MaxPlateSizeHeight = 0.2;
        IsEditMaxPlateSizeMode = true;
        StartEditSizeCommon(MaxPlateSizeWidth, MaxPlateSizeHeight, "Максимальный размер номера");
    }

    /// <summary>
    /// Same steps as MaxPlateSize, but a zero height becomes 0.1.
    /// </summary>
    private void MinPlateSize()
    {
        if(Math.Abs(MinPlateSizeHeight) < double.Epsilon)
            MinPlateSizeHeight = 0.1;
        IsEditMinPlateSizeMode = true;
        StartEditSizeCommon(MinPlateSizeWidth, MinPlateSizeHeight, "Минимальный размер номера");
    }

    /// <summary>
    /// Binds the figure's shapes two-way to this model's Shapes. The handler is attached after the
    /// binding, so it hooks whichever collection the figure holds once the binding is in place.
    /// </summary>
    private void ConstructorFigureOnLoaded(object sender, RoutedEventArgs e)
    {
        Binding binding = new Binding {
            Mode = BindingMode.TwoWay, Source = this, Path = new PropertyPath(nameof(Shapes)),
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        };
        BindingOperations.SetBinding(_constructorFigure, ConstructorFigure.ShapesProperty, binding);

        _constructorFigure.Shapes.CollectionChanged += ShapesOnCollectionChanged2;
    }

    /// <summary>
    /// Mirrors removals made on the figure into Shapes, handling only the first removed item. Add,
    /// Replace, Move and Reset are ignored, and any other action value throws.
    /// </summary>
    private void ShapesOnCollectionChanged2(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action) {
            case NotifyCollectionChangedAction.Add:
                break;
            case NotifyCollectionChangedAction.Remove: {
                ShapeRule shape = (ShapeRule)e.OldItems[0];
                Shapes.Remove(shape);
                break;
            }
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
    /// UpdateRules runs before the rectangle is read so that its restricted width and height are
    /// current. The minimum is then clamped per dimension so it never exceeds the new maximum. For
    /// example, a new max of 0.25 by 0.1 with a min of 0.3 by 0.08 makes the min 0.25 by 0.08. Both
    /// sizes are then written to the detector.
    /// </summary>
    private void ApplyEditMaxPlateSize()
    {
        _constructorFigure.UpdateRules();
        ShapeRule restrictedShape = _constructorFigure.Shapes
            .First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
        MaxPlateSizeWidth = restrictedShape.GetRestrictedWidth();
        MaxPlateSizeHeight = restrictedShape.GetRestrictedHeight();
        MinPlateSizeWidth = Math.Min(MinPlateSizeWidth, MaxPlateSizeWidth);
        MinPlateSizeHeight = Math.Min(MinPlateSizeHeight, MaxPlateSizeHeight);
        
        Detector.MaxPlateSize = GeometryHelper.ToAnalyticsSize(MaxPlateSizeWidth, MaxPlateSizeHeight);
        Detector.MinPlateSize = GeometryHelper.ToAnalyticsSize(MinPlateSizeWidth, MinPlateSizeHeight);

        CancelEditMaxPlate();
    }

    /// <summary>
    /// Clamps the applied minimum to the current maximum per dimension. For example, a rectangle of
    /// 0.5 by 0.2 with a max of 0.4 by 0.3 stores a min of 0.4 by 0.2. Only MinPlateSize is written
    /// to the detector.
    /// </summary>
    private void ApplyEditMinPlateSize()
    {
        _constructorFigure.UpdateRules();
        ShapeRule restrictedShape = _constructorFigure.Shapes
            .First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
        MinPlateSizeWidth = restrictedShape.GetRestrictedWidth();
        MinPlateSizeHeight = restrictedShape.GetRestrictedHeight();
        MinPlateSizeWidth = Math.Min(MinPlateSizeWidth, MaxPlateSizeWidth);
        MinPlateSizeHeight = Math.Min(MinPlateSizeHeight, MaxPlateSizeHeight);
        
        Detector.MinPlateSize = GeometryHelper.ToAnalyticsSize(MinPlateSizeWidth, MinPlateSizeHeight);

        CancelEditMinPlate();
    }

    /// <summary>
    /// Parameter must be a (ChannelInfo, ISaveSettingsProvider, ImageSize) tuple in that order, or
    /// the cast throws. ChannelInfo is assigned first because Detector reads through it, and every
    /// property set below goes through OnPropertyChanged to the detector.
    /// </summary>
    protected override void OnParameterInitialized()
    {
        (ChannelInfo channelInfo, ISaveSettingsProvider saveSettingsProvider, ImageSize imageSize) 
            = ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;
        ChannelInfo = channelInfo;
        _saveSettingsProvider = saveSettingsProvider;
        _saveSettingsProvider.IsSaveBtnEnabled = true;
        
        // Each assignment raises a change, so the value goes straight back to the detector.
        // Sensitivity and Threshold are stored again unchanged, while the properties routed to
        // CopyDetector each store a fresh detector copy.
        Sensitivity = Detector.Sensitivity;
        Threshold = Detector.Threshold;
        MinPlateSizeHeight = Detector.MinPlateSize.Height;
        MinPlateSizeWidth = Detector.MinPlateSize.Width;
        MaxPlateSizeHeight = Detector.MaxPlateSize.Height;
        MaxPlateSizeWidth = Detector.MaxPlateSize.Width;

        MinObjWidth = Detector.MinTargetSize.Width;
        MinObjHeight = Detector.MinTargetSize.Height;
        MaxObjWidth = Detector.MaxTargetSize.Width;
        MaxObjHeight = Detector.MaxTargetSize.Height;

        IsNeuroTrackingEnabled = ChannelInfo.AnalyticsChannel.Analytics.Analyse.NeuroTracking;
        // With neuro tracking off, assigning Unclassified here is also written to Detector.Targets.
        Targets = IsNeuroTrackingEnabled ? Detector.Targets : ObjectClassType.Unclassified;

        DetectNotfound = Detector.DetectNotfound;
        // Passes through the rounding in OnPropertyChanged, so a stored 12.34 s shows as 12.3 and
        // is written back as 12.3 s.
        NotFoundSeconds = Detector.NotfoundTime.TotalSeconds;
        DetectDirection = Detector.DetectDirection;

        // A missing kind becomes RusOneline, and through SetTargetPlateKinds that is written back to the
        // detector.
        TargetPlateKinds = Detector.Kinds ?? PlateKind.RusOneline;

        // Dispose removes this subscription.
        _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;
        
        
        // Assigned before the figure is built, so the fallback size below can read it. Setting it
        // also raises CanEditSizes.
        ImageSize = imageSize;
        ImageSize.SizeChanged += ImageSizeOnSizeChanged;

        // A side of 256 is used when the image reports no positive size, and
        // ImageSizeOnSizeChanged resizes the figure later.
        _constructorFigure = new ConstructorFigure {
            Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
            Height = ImageSize.Height > 0 ? ImageSize.Height : 256
        };
        _constructorFigure.Loaded += ConstructorFigureOnLoaded;

        PluginContainer.Content = _constructorFigure;
    }

    /// <summary>
    /// Before settings are saved, any open size edit is cancelled, so an unapplied rectangle is
    /// dropped rather than kept.
    /// </summary>
    private void SaveSettingsProviderOnSaveSettings(object sender, EventArgs eventArgs)
    {
        if(IsEditMaxPlateSizeMode)
            CancelEditMaxPlate();
        
        if(IsEditMinPlateSizeMode)
            CancelEditMinPlate();

        if (IsEditMaxObjSizeMode)
            CancelEditMaxObjSize();

        if (IsEditMinObjSizeMode)
            CancelEditMinObjSize();
    }

    /// <summary>
    /// Cancels any open edit so its rectangle is removed and saving is turned back on. It then
    /// unbinds and detaches the figure, clears Shapes, empties the shared container and drops both
    /// subscriptions. Any exception during this is caught and discarded so Dispose returns
    /// normally, and since _isDisposed is already set, a second call does nothing.
    /// </summary>
    public override void Dispose()
    {
        if (_isDisposed) 
            return;
        
        _isDisposed = true;
        try
        {
            base.Dispose();
            if (IsEditMaxPlateSizeMode) CancelEditMaxPlate();
            if (IsEditMinPlateSizeMode) CancelEditMinPlate();
            if (IsEditMaxObjSizeMode) CancelEditMaxObjSize();
            if (IsEditMinObjSizeMode) CancelEditMinObjSize();

            if (_constructorFigure != null)
            {
                BindingOperations.ClearAllBindings(_constructorFigure);
                _constructorFigure.Loaded -= ConstructorFigureOnLoaded;
                if (_constructorFigure.Shapes != null)
                    _constructorFigure.Shapes.CollectionChanged -= ShapesOnCollectionChanged2;
                _constructorFigure = null;
            }

            Shapes.Clear();
            PluginContainer.Content = null;
            ImageSize.SizeChanged -= ImageSizeOnSizeChanged;

            _saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
        }
        catch(Exception)
        {
        }
    }

    /// <summary>
    /// A zero width or height is ignored, so the figure keeps its last non-zero size.
    /// </summary>
    private void ImageSizeOnSizeChanged(object sender, EventArgs e)
    {
        if (_imageSize.Width == 0 || _imageSize.Height == 0) 
            return;
        if (_constructorFigure != null)
        {
            _constructorFigure.Width = ImageSize.Width;
            _constructorFigure.Height = ImageSize.Height;
        }
    }

    /// <summary>
    /// The edit commands query CanEditSizes again only when told to, and this is called whenever
    /// CanEditSizes is raised.
    /// </summary>
    private void RaiseEditSizeCommands()
    {
        EditMaxPlateSizeCommand.RaiseCanExecuteChanged();
        EditMinPlateSizeCommand.RaiseCanExecuteChanged();
        EditMaxObjSizeCommand.RaiseCanExecuteChanged();
        EditMinObjSizeCommand.RaiseCanExecuteChanged();
    }
    
    /// <summary>
    /// The base notification goes out first so bindings update. The new value is then mirrored into
    /// the plate detector: Sensitivity and Threshold in place, the others through CopyDetector or
    /// SetTargetPlateKinds.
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
            case nameof(CanEditSizes):
                RaiseEditSizeCommands();
                break;
            case nameof(Targets):
                CopyDetector(targets: Targets);
                break;
            case nameof(DetectNotfound):
                CopyDetector(detectNotfound: DetectNotfound);
                break;
            case nameof(NotFoundSeconds):
                // Rounds to one decimal, so 2.47 becomes 2.5 and the detector gets a 2.5 s
                // TimeSpan.
                NotFoundSeconds = Math.Round(NotFoundSeconds, 1);
                CopyDetector(notfoundTime: TimeSpan.FromSeconds(NotFoundSeconds));
                break;
            case nameof(TargetPlateKinds):
                SetTargetPlateKinds();
                break;
            case nameof(DetectDirection):
                CopyDetector(detectDirection: DetectDirection);
                break;
        }
    }

    private void SetTargetPlateKinds()
    {
        // Default is not stored while the detector already holds a kind; the held kind is put back
        // instead. Reassigning raises the change again before the write below.
        if(TargetPlateKinds == PlateKind.Default && Detector.Kinds.HasValue)
            TargetPlateKinds = Detector.Kinds.Value;
        
        CopyDetector(kinds: TargetPlateKinds);
    }

    /// <summary>
    /// These settings are set only when made, so a change puts a new copy into the channel.
    /// </summary>
    private void CopyDetector(ObjectClassType? targets = null, bool? detectNotfound = null, TimeSpan? notfoundTime = null,
        bool? detectDirection = null, PlateKind? kinds = null)
    {
        // Each argument that is given replaces the matching value, and a null argument keeps the
        // detector's current value. For example, CopyDetector(detectDirection: true) copies every
        // other listed setting from d.
        var d = Detector;
        // After the dictionary entry is replaced, Detector returns this new object, and any later
        // change to the old object no longer reaches the channel.
        ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.Plate] = new PlateDetectorSettings
        {
            Engine = d.Engine, Sensitivity = d.Sensitivity, MinPlateSize = d.MinPlateSize, MaxPlateSize = d.MaxPlateSize,
            Kinds = kinds ?? d.Kinds, Classifier = d.Classifier, Threshold = d.Threshold, Targets = targets ?? d.Targets,
            MinTargetSize = d.MinTargetSize, MaxTargetSize = d.MaxTargetSize, DetectNotfound = detectNotfound ?? d.DetectNotfound,
            NotfoundTime = notfoundTime ?? d.NotfoundTime, DetectDirection = detectDirection ?? d.DetectDirection
        };
    }

    /// <summary>
    /// Only the heights are compared. If the new max is lower than the min, the min takes both the
    /// max width and height. For example, a max of 0.2 by 0.1 with a min of 0.1 by 0.15 sets the
    /// min to 0.2 by 0.1.
    /// </summary>
    private void ApplyEditMaxObjSize()
    {
        _constructorFigure.UpdateRules();
        ShapeRule restrictedShape = _constructorFigure.Shapes
            .First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
        MaxObjWidth = restrictedShape.GetRestrictedWidth();
        MaxObjHeight = restrictedShape.GetRestrictedHeight();
        Detector.MaxTargetSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
        if (MaxObjHeight < MinObjHeight)
        {
            MinObjHeight = MaxObjHeight;
            MinObjWidth = MaxObjWidth;
            Detector.MinTargetSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);
        }

        CancelEditMaxObjSize();
    }

    /// <summary>
    /// Mirrors ApplyEditMaxObjSize. A min taller than the max raises the max to the min's width and
    /// height. For example, a min of 0.3 by 0.2 with a max of 0.25 by 0.15 makes the max 0.3 by
    /// 0.2.
    /// </summary>
    private void ApplyEditMinObjSize()
    {
        _constructorFigure.UpdateRules();
        ShapeRule restrictedShape = _constructorFigure.Shapes
            .First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
        MinObjWidth = restrictedShape.GetRestrictedWidth();
        MinObjHeight = restrictedShape.GetRestrictedHeight();
        Detector.MinTargetSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);
        if (MinObjHeight > MaxObjHeight)
        {
            MaxObjHeight = MinObjHeight;
            MaxObjWidth = MinObjWidth;
            Detector.MaxTargetSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
        }

        CancelEditMinObjSize();
    }

    /// <summary>
    /// Object size edits end through CancelEditSizeCommon, which does the same work as the plate
    /// cancel methods after the flag is cleared.
    /// </summary>
    private void CancelEditMaxObjSize()
    {
        IsEditMaxObjSizeMode = false;
        CancelEditSizeCommon();
    }

    private void CancelEditMinObjSize()
    {
        IsEditMinObjSizeMode = false;
        CancelEditSizeCommon();
    }

    /// <summary>
    /// A zero height becomes 0.05 before the rectangle is drawn. The max variant below uses 0.1.
    /// </summary>
    private void EditMinObjSize()
    {
        if(Math.Abs(MinObjHeight) < double.Epsilon)
            MinObjHeight = 0.05;
        IsEditMinObjSizeMode = true;
        StartEditSizeCommon(MinObjWidth, MinObjHeight, "Минимальный размер объекта");
    }

    private void EditMaxObjSize()
    {
        if(Math.Abs(MaxObjHeight) < double.Epsilon)
            MaxObjHeight = 0.1;
        IsEditMaxObjSizeMode = true;
        StartEditSizeCommon(MaxObjWidth, MaxObjHeight, "Максимальный размер объекта");
    }

    /// <summary>
    /// Turns saving back on and removes the edit rectangle. First throws if the figure holds no
    /// matching shape.
    /// </summary>
    private void CancelEditSizeCommon()
    {
        _saveSettingsProvider.IsSaveBtnEnabled = true;
        ShapeRule restrictedShape = _constructorFigure.Shapes
            .First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
        Shapes.Remove(restrictedShape);
    }

    /// <summary>
    /// Turns off saving, then adds a rectangle of the given size centred in the unit frame. For
    /// example, width 0.3 and height 0.2 give left 0.35 and top 0.4, with corners at (0.35, 0.4),
    /// (0.65, 0.4), (0.65, 0.6) and (0.35, 0.6). The hint text is passed to ShapeRule with the
    /// shape.
    /// </summary>
    private void StartEditSizeCommon(double width, double height, string shapeHint)
    {
        _saveSettingsProvider.IsSaveBtnEnabled = false;
        double left = (1 - width) / 2;
        double top = (1 - height) / 2;
        
        // The ID is the last shape's ID plus one, or 0 when Shapes is empty. With shapes of IDs 0
        // and 1, the new shape gets 2. It uses the last item, not the largest ID.
        int lastId = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
        
        ShapeRule shape = new ShapeRule(lastId, shapeHint, true, true, false,
            new[] {
                new Point(left, top), new Point(left + width, top),
                new Point(left + width, top + height), new Point(left, top + height)
            },
            false, 4, 4, false, null, (Color?)null, "5 2");
        Shapes.Add(shape);
    }
}
