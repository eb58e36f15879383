/*
 * Edits a channel's QR verification detector settings: sensitivity, threshold, the passport flag,
 * and the minimum and maximum object sizes, which are stored as fractions of the frame.
 * OnParameterInitialized unpacks the channel, the save provider and the frame size, then copies
 * the detector's values into bindable properties. It also hosts a ConstructorFigure in the shared
 * plugin container. After that, changes to sensitivity, threshold and the passport flag are
 * written straight back to the detector entry. A size edit adds a temporary square to Shapes,
 * which the figure shows through a two-way binding made on its Loaded event; applying reads the
 * size back from the square, keeps min no larger than max, and removes the square again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using static ConfigGUI.GeometryHelper;

namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleQRVerificationViewModel : HttpServiceViewModel<AnalyticsModuleQRVerification, Model.Data.DataModel>
{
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

    public ImageSize ImageSize
    {
        get => _imageSize;
        set => RaisePropertyChanged(ref _imageSize, value);
    }

    public bool VerifyPassport
    {
        get => _verifyPassport;
        set => RaisePropertyChanged(ref _verifyPassport, value);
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

    /// <summary>
    /// The figure binds to this collection two-way once it loads, and the temporary size-editing
    /// square is added here. The last shape's ID decides the ID of the next square.
    /// </summary>
    public ObservableCollection<ShapeRule> Shapes { get; set; } = new ObservableCollection<ShapeRule>();
    /// <summary>
    /// Both Edit commands are enabled only while neither edit mode is active, so only one temporary
    /// square can be open at a time; the Cancel and Apply commands have no such guard.
    /// </summary>
    public CommandHandler EditMaxObjectSizeCommand { get; }
    public CommandHandler EditMinObjectSizeCommand { get; }
    public CommandHandler CancelEditMinObjectSizeCommand { get; }
    public CommandHandler ApplyEditMinObjectSizeCommand { get; }
    public CommandHandler CancelEditMaxObjectSizeCommand { get; }
    public CommandHandler ApplyEditMaxObjectSizeCommand { get; }

    public ChannelInfo ChannelInfo { get; set; }

    /// <summary>
    /// Looks up the channel's QRVerification entry on every access and casts it. First throws if
    /// the channel has no such entry, and ChannelInfo must already be set, which is why
    /// OnParameterInitialized assigns it before setting any property that writes through.
    /// </summary>
    private QRVerifierSettings Detector => ChannelInfo.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.QRVerification) is var d
        ? (QRVerifierSettings)d.Value
        : null;
    /// <summary>
    /// Shared with AnalyticsModuleCommonViewModel: this view model puts its figure there on init
    /// and empties it on dispose.
    /// </summary>
    private  System.Windows.Controls.ContentControl PluginContainer => AnalyticsModuleCommonViewModel.PluginContainer;
    private float _sensitivity;
    private float _threshold;
    private ImageSize _imageSize;
    private bool _verifyPassport;
    private bool _isEditMinObjectSizeMode;
    private bool _isEditMaxObjectSizeMode;
    private double _maxObjWidth;
    private double _maxObjHeight;
    private double _minObjWidth;
    private double _minObjHeight;
    /// <summary>
    /// Created in OnParameterInitialized and released in Dispose; Cancel and Apply read its Shapes
    /// to find the temporary square.
    /// </summary>
    private ConstructorFigure _constructorFigure;
    private ISaveSettingsProvider _saveSettingsProvider;
    /// <summary>
    /// Makes Dispose run its cleanup only once, however often it is called.
    /// </summary>
    private bool _isDisposed;

    public AnalyticsModuleQRVerificationViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        EditMaxObjectSizeCommand = new CommandHandler(EditMaxObjectSize,
            () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);

        EditMinObjectSizeCommand = new CommandHandler(EditMinObjectSize,
            () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);

        CancelEditMinObjectSizeCommand = new CommandHandler(CancelEditMinObjectSize);
        CancelEditMaxObjectSizeCommand = new CommandHandler(CancelEditMaxObjectSize);
        ApplyEditMinObjectSizeCommand = new CommandHandler(ApplyEditMinObjectSize);
        ApplyEditMaxObjectSizeCommand = new CommandHandler(ApplyEditMaxObjectSize);
    }

    /// <inheritdoc />
    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();

        (ChannelInfo info, ISaveSettingsProvider saveSettingsProvider, ImageSize size) data =
            ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;
        ChannelInfo = data.info;
        _saveSettingsProvider = data.saveSettingsProvider;
        // The save button starts enabled; the Edit methods disable it and the Cancel methods
        // enable it again.
        _saveSettingsProvider.IsSaveBtnEnabled = true;

        // These assignments also write back to the detector through OnPropertyChanged, which
        // leaves the same values in place.
        Sensitivity = Detector.Sensitivity;
        Threshold = Detector.Threshold;
        VerifyPassport = Detector.VerifyPassport;
        // Widths are fractions of the frame width and heights are fractions of the frame height,
        // as the geometry in SetRatioMinSize and EditMaxObjectSize shows.
        MinObjWidth = Detector.MinSize.Width;
        MinObjHeight = Detector.MinSize.Height;
        MaxObjWidth = Detector.MaxSize.Width;
        MaxObjHeight = Detector.MaxSize.Height;

        // Removed again in Dispose.
        _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;

        // ImageSize must be set before InitSizes, since the size ratios are derived from the
        // frame's width and height; while the frame size is still zero the stored sizes are kept
        // until the size change handler runs InitSizes.
        ImageSize = data.size;
        if (ImageSize.Width > 0 && ImageSize.Height > 0) InitSizes();

        // Later frame size changes re-derive the sizes in ImageSizeOnSizeChanged; Dispose
        // unsubscribes.
        ImageSize.SizeChanged += ImageSizeOnSizeChanged;

        // Uses 256 per side while the frame size is still unknown; ImageSizeOnSizeChanged resizes
        // the figure once real dimensions arrive.
        _constructorFigure = new ConstructorFigure
        {
            Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
            Height = ImageSize.Height > 0 ? ImageSize.Height : 256,
        };
        // The binding to Shapes is made only after the figure has loaded.
        _constructorFigure.Loaded += ConstructorFigureOnLoaded;
        PluginContainer.Content = _constructorFigure;
    }

    /// <summary>
    /// Re-derives both sizes for the current frame aspect and keeps min height no greater than max
    /// height. Min is normalised first and max is raised to match if it is now smaller. Then max is
    /// normalised, and min is lowered if that left max below it. Each result goes to the detector
    /// right away.
    /// </summary>
    private void InitSizes()
    {
        SetRatioMinSize();
        Detector.MinSize = ToAnalyticsSize(MinObjWidth, MinObjHeight);

        if (MinObjHeight > MaxObjHeight)
        {
            MaxObjHeight = MinObjHeight;
            MaxObjWidth = MinObjWidth;
            Detector.MaxSize = ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
        }

        SetRatioMaxSize();
        Detector.MaxSize = ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
        if (MaxObjHeight < MinObjHeight)
        {
            MinObjHeight = MaxObjHeight;
            MinObjWidth = MaxObjWidth;
            Detector.MinSize = ToAnalyticsSize(MinObjWidth, MinObjHeight);
        }
    }

    /// <summary>
    /// Makes the minimum size a square in pixels. ratio is width / height, or 1 for a zero-height
    /// frame. On a wide frame the height drives, taken from the shape when one is given and capped
    /// at 1, and width = height / ratio. Otherwise the width drives and height = width * ratio,
    /// both clamped to [0, 1]. Example, 1920x1080: ratio ≈ 1.778, so a height of 0.1 gives a width
    /// of ≈ 0.05625, which is 108 px by 108 px.
    /// </summary>
    private void SetRatioMinSize(ShapeRule shape = null)
    {
        double ratio = Math.Abs(ImageSize.Height) < double.Epsilon ? 1 : ImageSize.Width / ImageSize.Height;
        if (ratio > 1)
        {
            if (shape != null) MinObjHeight = Math.Min(shape.GetRestrictedHeight(), 1.0);
            MinObjWidth = ratio < double.Epsilon
                ? 1
                : Math.Max(0, Math.Min(MinObjHeight / ratio, 1));
        }
        else
        {
            if (shape != null) MinObjWidth = Math.Min(shape.GetRestrictedWidth(), 1.0);
            MinObjHeight = ratio < double.Epsilon ? 1 : Math.Max(0, Math.Min(MinObjWidth * ratio, 1));
        }
    }

    /// <summary>
    /// Same rule as SetRatioMinSize, applied to the maximum size. On a 1080x1920 frame ratio is
    /// 0.5625, so a width of 0.2 gives a height of 0.1125, which is 216 px each way.
    /// </summary>
    private void SetRatioMaxSize(ShapeRule shape = null)
    {
        double ratio = Math.Abs(ImageSize.Height) < double.Epsilon ? 1 : ImageSize.Width / ImageSize.Height;
        if (ratio > 1)
        {
            if (shape != null) MaxObjHeight = Math.Min(shape.GetRestrictedHeight(), 1.0);
            MaxObjWidth = ratio < double.Epsilon
                ? 1
                : Math.Max(0, Math.Min(MaxObjHeight / ratio, 1));
        }
        else
        {
            if (shape != null) MaxObjWidth = Math.Min(shape.GetRestrictedWidth(), 1.0);
            MaxObjHeight = ratio < double.Epsilon ? 1 : Math.Max(0, Math.Min(MaxObjWidth * ratio, 1));
        }
    }

    /// <summary>
    /// Cancels any open edit before the figure is released, because the cancel methods read
    /// _constructorFigure.Shapes. Then it unhooks the figure, the frame size and the save provider.
    /// An exception ends the cleanup at that step and is not passed on.
    /// </summary>
    public override void Dispose()
    {
        if (_isDisposed) return;
        _isDisposed = true;
        try
        {
            base.Dispose();
            if (IsEditMaxObjectSizeMode) CancelEditMaxObjectSize();
            if (IsEditMinObjectSizeMode) CancelEditMinObjectSize();

            if (_constructorFigure != null)
            {
                System.Windows.Data.BindingOperations.ClearAllBindings(_constructorFigure);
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
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Closing an open edit before a save drops the temporary square and re-enables the save
    /// button; the edited size is not applied.
    /// </summary>
    private void SaveSettingsProviderOnSaveSettings(object sender, EventArgs eventArgs)
    {
        if (IsEditMaxObjectSizeMode) CancelEditMaxObjectSize();
        if (IsEditMinObjectSizeMode) CancelEditMinObjectSize();
    }

    /// <summary>
    /// Ignores sizes with a zero dimension, so sizes are never derived from an empty frame.
    /// Otherwise it re-derives the sizes and matches the figure to the new frame.
    /// </summary>
    private void ImageSizeOnSizeChanged(object sender, EventArgs e)
    {
        if (Math.Abs(_imageSize.Width) < double.Epsilon || Math.Abs(_imageSize.Height) < double.Epsilon) return;
        InitSizes();
        if (_constructorFigure != null)
        {
            _constructorFigure.Width = ImageSize.Width;
            _constructorFigure.Height = ImageSize.Height;
        }
    }

    /// <summary>
    /// Writes sensitivity, threshold and the passport flag to the detector as soon as they change.
    /// A change in either edit mode refreshes the CanExecute of the other size's Edit command.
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

            case nameof(VerifyPassport):
                Detector.VerifyPassport = VerifyPassport;
                break;

            case nameof(IsEditMinObjectSizeMode):
                EditMaxObjectSizeCommand.RaiseCanExecuteChanged();
                break;

            case nameof(IsEditMaxObjectSizeMode):
                EditMinObjectSizeCommand.RaiseCanExecuteChanged();
                break;
        }
    }

    private void ConstructorFigureOnLoaded(object sender, System.Windows.RoutedEventArgs e)
    {
        // The figure shows this view model's Shapes through this two-way binding; Dispose removes
        // it with ClearAllBindings.
        System.Windows.Data.Binding binding = new()
        {
            Mode = System.Windows.Data.BindingMode.TwoWay,
            Source = this,
            Path = new System.Windows.PropertyPath(nameof(Shapes)),
            UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
        };

        System.Windows.Data.BindingOperations.SetBinding(_constructorFigure,
            ConstructorFigure.ShapesProperty,
            binding);

        // Subscribes to the collection the figure holds once the binding is set; Dispose detaches
        // this handler.
        _constructorFigure.Shapes.CollectionChanged += ShapesOnCollectionChanged2;
    }

    /// <summary>
    /// Only removals are mirrored: the first removed item is taken out of Shapes. Adds, replaces,
    /// moves and resets are ignored, and any other action throws. Removing an item that Shapes no
    /// longer holds changes nothing.
    /// </summary>
    private void ShapesOnCollectionChanged2(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                ShapeRule oldShape = (ShapeRule)e.OldItems[0];
                Shapes.Remove(oldShape);
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                break;

            case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Leaves edit mode, re-enables saving and removes the temporary square, which is found as the
    /// restricted, non-deletable polygon. First throws if the figure holds no such shape.
    /// </summary>
    private void CancelEditMaxObjectSize()
    {
        IsEditMaxObjectSizeMode = false;
        _saveSettingsProvider.IsSaveBtnEnabled = true;
        ShapeRule first = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
        Shapes.Remove(first);
    }

    private void CancelEditMinObjectSize()
    {
        IsEditMinObjectSizeMode = false;
        _saveSettingsProvider.IsSaveBtnEnabled = true;
        ShapeRule first = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
        Shapes.Remove(first);
    }

    /// <summary>
    /// Builds a square centred in the frame whose side is MaxObjHeight of the frame height; the x
    /// side is that fraction divided by ratio. Example, 1920x1080 with side 0.5: yOffset is 0.25
    /// and xOffset is 0.140625 + 0.21875 = 0.359375. The width is 0.28125, so x runs from 0.359375
    /// to 0.640625 around the centre 0.5.
    /// </summary>
    private void EditMaxObjectSize()
    {
        IsEditMaxObjectSizeMode = true;
        _saveSettingsProvider.IsSaveBtnEnabled = false;

        double ratio = Math.Abs(ImageSize.Height) < double.Epsilon ? 1 : ImageSize.Width / ImageSize.Height;
        double maxObjSide = MaxObjHeight;
        double borderWidth = (1 - maxObjSide) / 2;
        double borderHeight = borderWidth / ratio;
        double xOffset = borderHeight + (ImageSize.Width - ImageSize.Height) / ImageSize.Width / 2;
        double yOffset = borderWidth;

        System.Windows.Point[] points =
            [
                new(xOffset, yOffset),
                new(xOffset + maxObjSide / ratio, yOffset),
                new(xOffset + maxObjSide / ratio, yOffset + maxObjSide),
                new(xOffset, yOffset + maxObjSide),
            ];
        // The ID is one more than the last shape's ID, or 0 when Shapes is empty.
        ShapeRule shapeRule = new(Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0, "Максимальный размер объекта",
            true, true, false, points, false, 4, 4)
        {
            AspectRatio = 1
        };

        Shapes.Add(shapeRule);
    }

    /// <summary>
    /// Builds the same centred square as EditMaxObjectSize, sized from MinObjHeight instead.
    /// </summary>
    private void EditMinObjectSize()
    {
        IsEditMinObjectSizeMode = true;
        _saveSettingsProvider.IsSaveBtnEnabled = false;

        double ratio = Math.Abs(ImageSize.Height) < double.Epsilon ? 1 : ImageSize.Width / ImageSize.Height;

        double minObjSide = MinObjHeight;
        double borderWidth = (1 - minObjSide) / 2;
        double borderHeight = borderWidth / ratio;
        double xOffset = borderHeight + (ImageSize.Width - ImageSize.Height) / ImageSize.Width / 2;
        double yOffset = borderWidth;

        System.Windows.Point[] points =
            [
                new(xOffset, yOffset),
                new(xOffset + minObjSide / ratio, yOffset),
                new(xOffset + minObjSide / ratio, yOffset + minObjSide),
                new(xOffset, yOffset + minObjSide),
            ];
        ShapeRule shapeRule = new(Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0, "Минимальный размер объекта",
            true, true, false, points, false, 4, 4)
        {
            AspectRatio = 1
        };
        Shapes.Add(shapeRule);
    }

    /// <summary>
    /// Calls UpdateRules on the figure before reading the square. SetRatioMaxSize then takes the
    /// size from the square and the detector gets it. Min is lowered if it now exceeds max, and the
    /// Cancel call removes the square and re-enables saving.
    /// </summary>
    private void ApplyEditMaxObjectSize()
    {
        _constructorFigure.UpdateRules();
        ShapeRule shape = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
        SetRatioMaxSize(shape);

        Detector.MaxSize = ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
        if (MaxObjHeight < MinObjHeight)
        {
            MinObjHeight = MaxObjHeight;
            MinObjWidth = MaxObjWidth;
            Detector.MinSize = ToAnalyticsSize(MinObjWidth, MinObjHeight);
        }
        CancelEditMaxObjectSize();
    }

    /// <summary>
    /// Mirrors ApplyEditMaxObjectSize: the minimum comes from the square, and max is raised to it
    /// if min now exceeds max.
    /// </summary>
    private void ApplyEditMinObjectSize()
    {
        _constructorFigure.UpdateRules();
        ShapeRule shape = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
        SetRatioMinSize(shape);

        Detector.MinSize = ToAnalyticsSize(MinObjWidth, MinObjHeight);
        if (MinObjHeight > MaxObjHeight)
        {
            MaxObjHeight = MinObjHeight;
            MaxObjWidth = MinObjWidth;
            Detector.MaxSize = ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
        }
        CancelEditMinObjectSize();
    }
}
