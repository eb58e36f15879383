/*
 * Edits a channel's personal-control detector settings: sensitivity, the face-mask switch and the
 * minimum and maximum face sizes. OnParameterInitialized unpacks the channel, a save-settings
 * provider and the image size, subscribes to their events, loads the detector values and places a
 * FaceEllipse in the shared plugin container. Each edit command adds an ellipse ShapeRule to
 * ShapesFaceSize and disables saving; ShapesFaceSize is bound two-way to the figure's Shapes once
 * the figure loads. Apply reads the drawn size back into the detector, and cancel removes the
 * shape and re-enables saving. Sensitivity and ControlFaceMask are written to the detector as soon
 * as they change.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Resources.Controls;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

[UsedImplicitly]
public class AnalyticsModulePersonalControlViewModel
    : HttpServiceViewModel<AnalyticsModulePersonalControl, ConfigGUI.Model.Data.DataModel>
{
    private ISaveSettingsProvider? _saveSettingsProvider;
    private float _sensitivity;
    private ImageSize? _imageSize;
    private FaceEllipse? _faceFigure;
    private bool _isEditMinFaceSizeMode;
    private bool _isEditMaxFaceSizeMode;
    private float _minFaceSize;
    private float _maxFaceSize;
    /// <summary>
    /// Guards Dispose so its cleanup and unsubscribing run at most once.
    /// </summary>
    private volatile bool _isDisposed;
    private bool _controlFaceMask;


    public ChannelInfo? ChannelInfo { get; set; }

    /// <summary>
    /// Searches the channel's detectors for the PersonalControl entry on every access. ChannelInfo
    /// must already be set, First throws if there is no such entry, and the cast throws if the
    /// entry is another settings type.
    /// </summary>
    private PersonalControlDetectorSettings Detector =>
        (PersonalControlDetectorSettings)ChannelInfo!.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.PersonalControl).Value;


    /// <summary>
    /// Static container reached through AnalyticsModuleCommonViewModel. InitArea puts the face
    /// figure into it and DisposeConstructorFigure empties it.
    /// </summary>
    private ContentControl FacePluginContainer => AnalyticsModuleCommonViewModel.PluginContainer;

    public float Sensitivity
    {
        get => _sensitivity;
        set => RaisePropertyChanged(ref _sensitivity, value);
    }

    public ImageSize? ImageSize
    {
        get => _imageSize;
        set => RaisePropertyChanged(ref _imageSize, value);
    }


    public ICommand? EditMaxFaceSizeCommand { get; }
    public ICommand? EditMinFaceSizeCommand { get; }
    public ICommand? CancelEditMinFaceSizeCommand { get; }
    public ICommand? ApplyEditMinFaceSizeCommand { get; }
    public ICommand? CancelEditMaxFaceSizeCommand { get; }
    public ICommand? ApplyEditMaxFaceSizeCommand { get; }

    public bool IsEditMinFaceSizeMode
    {
        get => _isEditMinFaceSizeMode;
        set => RaisePropertyChanged(ref _isEditMinFaceSizeMode, value);
    }

    public bool IsEditMaxFaceSizeMode
    {
        get => _isEditMaxFaceSizeMode;
        set => RaisePropertyChanged(ref _isEditMaxFaceSizeMode, value);
    }

    public float MinFaceSize
    {
        get => _minFaceSize;
        set => RaisePropertyChanged(ref _minFaceSize, value);
    }

    public float MaxFaceSize
    {
        get => _maxFaceSize;
        set => RaisePropertyChanged(ref _maxFaceSize, value);
    }

    public bool ControlFaceMask
    {
        get => _controlFaceMask;
        set => RaisePropertyChanged(ref _controlFaceMask, value);
    }

    /// <summary>
    /// Holds the edit shapes drawn on the figure; the edit methods add to it and the cancel methods
    /// remove from it.
    /// </summary>
    public ObservableCollection<ShapeRule> ShapesFaceSize { get; } = new();

    public AnalyticsModulePersonalControlViewModel(AnalyticServiceHttp httpService)
        : base(httpService)
    {
        EditMaxFaceSizeCommand = new CommandHandler(EditMaxFaceSize);
        EditMinFaceSizeCommand = new CommandHandler(EditMinFaceSize);
        CancelEditMaxFaceSizeCommand = new CommandHandler(CancelEditMaxFace);
        CancelEditMinFaceSizeCommand = new CommandHandler(CancelEditMinFace);
        ApplyEditMaxFaceSizeCommand = new CommandHandler(ApplyEditMaxFaceSize);
        ApplyEditMinFaceSizeCommand = new CommandHandler(ApplyEditMinFaceSize);
    }

    /// <summary>
    /// Refreshes the figure's rules, then passes the first two points of the first shape to
    /// GeometryHelper, so the result comes from whichever shape sits at index 0.
    /// </summary>
    private float GetRelativeSize()
    {
        _faceFigure!.UpdateRules();
        var figure = _faceFigure.Shapes[0];
        return GeometryHelper.GetRelativeSize(figure.Points[0], figure.Points[1]);
    }

    /// <summary>
    /// Stores the drawn ellipse as the new maximum, then leaves max edit mode through
    /// CancelEditMaxFace, which removes the shape and re-enables saving.
    /// </summary>
    private void ApplyEditMaxFaceSize()
    {
        var size = GetRelativeSize();
        MaxFaceSize = size;
        // Keeps min no larger than max: applying a max of 0.2 while min is 0.3 lowers min to 0.2.
        // Both sizes are then written back with equal width and height.
        if (MinFaceSize > MaxFaceSize) MinFaceSize = MaxFaceSize;
        Detector.MinFaceSize = GeometryHelper.ToAnalyticsSize(MinFaceSize, MinFaceSize);
        Detector.MaxFaceSize = GeometryHelper.ToAnalyticsSize(MaxFaceSize, MaxFaceSize);
        CancelEditMaxFace();
    }

    private void ApplyEditMinFaceSize()
    {
        var size = GetRelativeSize();
        MinFaceSize = size;
        // Clamps the new minimum to the current maximum, so drawing 0.4 while max is 0.3 stores
        // 0.3.
        if (MinFaceSize > MaxFaceSize) MinFaceSize = MaxFaceSize;

        Detector.MinFaceSize = GeometryHelper.ToAnalyticsSize(MinFaceSize, MinFaceSize);
        Detector.MaxFaceSize = GeometryHelper.ToAnalyticsSize(MaxFaceSize, MaxFaceSize);
        CancelEditMinFace();
    }

    /// <summary>
    /// Leaves max edit mode and re-enables saving. If the figure has a restricted, non-deletable
    /// polygon, the first one is removed from ShapesFaceSize. CancelEditMinFace uses the same test,
    /// and both need _faceFigure to be set.
    /// </summary>
    private void CancelEditMaxFace()
    {
        IsEditMaxFaceSizeMode = false;
        _saveSettingsProvider!.IsSaveBtnEnabled = true;
        var shapeMax =
            _faceFigure!.Shapes.FirstOrDefault(sh => sh.IsPolygon && sh is { IsRestricted: true, CanBeDeleted: false });
        if (shapeMax is null) return;
        ShapesFaceSize.Remove(shapeMax);
    }

    private void CancelEditMinFace()
    {
        IsEditMinFaceSizeMode = false;
        _saveSettingsProvider!.IsSaveBtnEnabled = true;
        var shapeMin =
            _faceFigure!.Shapes.FirstOrDefault(sh => sh.IsPolygon && sh is { IsRestricted: true, CanBeDeleted: false });
        if (shapeMin is null) return;
        ShapesFaceSize.Remove(shapeMin);
    }

    /// <summary>
    /// Enters min edit mode and blocks saving until the edit is applied or cancelled, then adds an
    /// ellipse rule sized from MinFaceSize.
    /// </summary>
    private void EditMinFaceSize()
    {
        IsEditMinFaceSizeMode = true;
        _saveSettingsProvider!.IsSaveBtnEnabled = false;
        // Both branches give 0.5 - MinFaceSize / 2, so the second point sits half the size above
        // the centre: 0.3 gives (0.5, 0.35) and 0.8 gives (0.5, 0.1).
        var relativeDy = MinFaceSize > 0.5f ? (1.0f - MinFaceSize) / 2 : 0.5f - MinFaceSize / 2;
        var minFace = new ShapeRule(1, "Минимальный размер лица", true, true, false, [
            new Point(0.5, 0.5),
            new Point(0.5, relativeDy)
        ], false, int.MaxValue, 3, false, null, null, "5 2")
        {
            IsEllipse = true
        };
        
        ShapesFaceSize.Add(minFace);
    }

    /// <summary>
    /// Mirrors EditMinFaceSize for the maximum, with 0 as the first ShapeRule argument and
    /// MaxFaceSize setting the second point.
    /// </summary>
    private void EditMaxFaceSize()
    {
        IsEditMaxFaceSizeMode = true;
        _saveSettingsProvider!.IsSaveBtnEnabled = false;

        var relativeDy = MaxFaceSize > 0.5f ? (1.0f - MaxFaceSize) / 2 : 0.5f - MaxFaceSize / 2;
        var maxFace = new ShapeRule(0, "Максимальный размер лица", true, true, false, [
            new Point(0.5, 0.5),
            new Point(0.5, relativeDy)
        ], false, int.MaxValue, 3, false, null, null, "5 2")
        {
            IsEllipse = true
        };
        
        ShapesFaceSize.Add(maxFace);
    }
    
    /// <summary>
    /// Binds the figure's Shapes to ShapesFaceSize only once the figure has loaded.
    /// DisposeConstructorFigure removes both this binding and the handler.
    /// </summary>
    private void FaceConstructorFigureOnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
        Binding binding = new()
        {
            Mode = BindingMode.TwoWay, 
            Source = this,
            Path = new PropertyPath(nameof(ShapesFaceSize)),
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
        };
        
        BindingOperations.SetBinding(_faceFigure!, FaceEllipse.ShapesProperty, binding);
    }
    
    /// <summary>
    /// Clears the figure's bindings and Loaded handler, drops the reference, and then empties
    /// ShapesFaceSize and the shared container.
    /// </summary>
    private void DisposeConstructorFigure()
    {
        if (_faceFigure is not null)
        {
            BindingOperations.ClearAllBindings(_faceFigure);
            _faceFigure.Loaded -= FaceConstructorFigureOnLoaded;
            _faceFigure = null;
        }

        ShapesFaceSize.Clear();
        FacePluginContainer!.Content = null;
    }

    /// <summary>
    /// Sizes the figure to the image and falls back to 256 for a width or height that is not
    /// positive, so 0x480 gives 256x480. The figure is then shown in the shared container.
    /// </summary>
    private void InitArea()
    {
        _faceFigure = new FaceEllipse
        {
            Width = ImageSize!.Width > 0 ? ImageSize.Width : 256,
            Height = ImageSize.Height > 0 ? ImageSize.Height : 256
        };

        _faceFigure.Loaded += FaceConstructorFigureOnLoaded;
        
        FacePluginContainer!.Content = _faceFigure;
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        // Parameter must be a (ChannelInfo, ISaveSettingsProvider, ImageSize) tuple, otherwise
        // this cast throws.
        var param = ((ChannelInfo info, ISaveSettingsProvider provider, ImageSize size))Parameter!;
        ChannelInfo = param.info;
        _saveSettingsProvider = param.provider;
        _saveSettingsProvider!.IsSaveBtnEnabled = true;
        ImageSize = param.size;
        ImageSize.SizeChanged += ImageSizeOnSizeChanged;
        _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;
        // Runs last because Initialize reads Detector, which needs ChannelInfo assigned above.
        Initialize();
    }

    /// <summary>
    /// Turning the face mask off also ends both edit modes, which removes their shapes and
    /// re-enables saving.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(Sensitivity):
                Detector.Sensitivity = Sensitivity;
                break;
            case nameof(ControlFaceMask):
                Detector.ControlFaceMask = ControlFaceMask;
                if (!ControlFaceMask)
                {
                    CancelEditMinFace();
                    CancelEditMaxFace();
                }
                break;
        }
    }

    /// <summary>
    /// Copies the detector values into the properties, taking the Height of each stored face size,
    /// and only then creates the figure.
    /// </summary>
    private void Initialize()
    {
        Sensitivity = Detector.Sensitivity;
        MinFaceSize = Detector.MinFaceSize.Height;
        MaxFaceSize = Detector.MaxFaceSize.Height;
        ControlFaceMask = Detector.ControlFaceMask;
        InitArea();
    }

    /// <summary>
    /// Cancels any active edit while _faceFigure is still set, then tears down the figure and
    /// unhooks both events; any exception raised here is swallowed.
    /// </summary>
    public override void Dispose()
    {
        if (_isDisposed) return;
        _isDisposed = true;
        try
        {
            base.Dispose();
            if (IsEditMaxFaceSizeMode) CancelEditMaxFace();
            if (IsEditMinFaceSizeMode) CancelEditMinFace();
            DisposeConstructorFigure();
            ImageSize!.SizeChanged -= ImageSizeOnSizeChanged;
            _saveSettingsProvider!.SaveSettings -= SaveSettingsProviderOnSaveSettings;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Saving ends any active edit without applying it, so the ellipse being drawn is dropped
    /// instead of stored.
    /// </summary>
    private void SaveSettingsProviderOnSaveSettings(object? sender, EventArgs e)
    {
        if (IsEditMaxFaceSizeMode) CancelEditMaxFace();
        if (IsEditMinFaceSizeMode) CancelEditMinFace();
    }

    private void ImageSizeOnSizeChanged(object? sender, EventArgs eventArgs)
    {
        // Skips sizes with a zero width or height. When no figure exists, before InitArea or after
        // disposal, nothing changes.
        if (_imageSize is { Width: 0 } or { Height: 0 })
            return;

        if (_faceFigure is not null)
        {
            _faceFigure.Width = ImageSize!.Width;
            _faceFigure.Height = ImageSize.Height;
        }
    }
}
