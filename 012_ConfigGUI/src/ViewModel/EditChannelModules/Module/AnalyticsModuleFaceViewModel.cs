/*
 * Edits the face detector settings of one channel. Sensitivity is written back on every change,
 * while the minimum and maximum face sizes are edited through an interactive ellipse.
 * SetMinFaceSize or SetMaxFaceSize enters a change mode, disables the save button, and builds a
 * FaceEllipse sized to the image. It shows that ellipse in the shared plugin container and binds
 * it to Shapes once it loads. ApplyChange reads the drawn size, keeps the minimum no larger than
 * the maximum and stores both as square sizes on the detector, while CancelChange and Dispose
 * leave the mode without storing. OnParameterInitialized has to run first, because the commands
 * use the save provider and ImageSize it sets.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Controls;
using ConfigGUI.Utils;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using RendaTra;
using Point = System.Windows.Point;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public sealed class AnalyticsModuleFaceViewModel
    : HttpServiceViewModel<AnalyticsModuleFace, DataModel>
{
    private ISaveSettingsProvider _saveSettingsProvider;

    public ChannelInfo ChannelInfo { get; set; }

    /// <summary>
    /// Fetched again on each access. First throws InvalidOperationException when the channel has no
    /// Face entry.
    /// </summary>
    private FaceDetectorSettings Detector =>
        (FaceDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.Face).Value;

    public ImageSize ImageSize
    {
        get => _imageSize;
        set => RaisePropertyChanged(ref _imageSize, value);
    }

    /// <summary>
    /// A static container reached through AnalyticsModuleCommonViewModel. This view model replaces
    /// its content while a size is being edited and empties it on exit.
    /// </summary>
    private ContentControl PluginContainer => AnalyticsModuleCommonViewModel.PluginContainer;

    private float _sensitivity;

    public float Sensitivity
    {
        get => _sensitivity;
        set => RaisePropertyChanged(ref _sensitivity, value);
    }

    private float _minFaceSize;

    public float MinFaceSize
    {
        get => _minFaceSize;
        set => RaisePropertyChanged(ref _minFaceSize, value);
    }

    private float _maxFaceSize;

    public float MaxFaceSize
    {
        get => _maxFaceSize;
        set => RaisePropertyChanged(ref _maxFaceSize, value);
    }

    /// <summary>
    /// Each Set command turns on one of the two mode flags, and ApplyChange checks the maximum flag
    /// first.
    /// </summary>
    private bool _isMinFaceSizeChangedMode;
    private ImageSize _imageSize;

    public bool IsMinFaceSizeChangedMode
    {
        get => _isMinFaceSizeChangedMode;
        set => RaisePropertyChanged(ref _isMinFaceSizeChangedMode, value);
    }

    private bool _isMaxFaceSizeChangedMode;

    public bool IsMaxFaceSizeChangedMode
    {
        get => _isMaxFaceSizeChangedMode;
        set => RaisePropertyChanged(ref _isMaxFaceSizeChangedMode, value);
    }

    /// <summary>
    /// Assigned by a Set command and set back to null in ExitChangeMode.
    /// </summary>
    private FaceEllipse _constructorFigure;

    /// <summary>
    /// Holds the rule for the ellipse being edited. It is bound two-way to the figure and cleared
    /// on exit.
    /// </summary>
    public ObservableCollection<ShapeRule> Shapes { get; set; } = [];
    public ICommand SetMaxFaceSizeCommand { get; }
    public ICommand SetMinFaceSizeCommand { get; }
    public ICommand CancelChangeCommand { get; }
    public ICommand ApplyChangeCommand { get; }

    public AnalyticsModuleFaceViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        SetMaxFaceSizeCommand = new CommandHandler(SetMaxFaceSize, null);
        SetMinFaceSizeCommand = new CommandHandler(SetMinFaceSize, null);
        CancelChangeCommand = new CommandHandler(CancelChange, null);
        ApplyChangeCommand = new CommandHandler(ApplyChange, null);
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();

        var parameters =
            ((ChannelInfo ChannelInfo, ISaveSettingsProvider ISaveSettingsProvider, ImageSize ImageSize))Parameter;

        ChannelInfo = parameters.ChannelInfo;
        _saveSettingsProvider = parameters.ISaveSettingsProvider;
        
        _saveSettingsProvider.IsSaveBtnEnabled = true;

        ImageSize = parameters.ImageSize;
        // Unsubscribed in Dispose.
        ImageSize.SizeChanged += ImageSizeOnSizeChanged;

        Initialize();
    }

    /// <summary>
    /// Keeps the ellipse the same size as the preview image while a size is being edited. Outside
    /// change mode there is no figure, so nothing happens.
    /// </summary>
    private void ImageSizeOnSizeChanged(object sender, EventArgs eventArgs)
    {
        if (_constructorFigure != null)
        {
            _constructorFigure.Width = ImageSize.Width;
            _constructorFigure.Height = ImageSize.Height;
        }
    }

    /// <summary>
    /// Only the heights of the stored sizes are read. ApplyChange writes them back as squares, so a
    /// differing width is replaced on the next apply.
    /// </summary>
    private void Initialize()
    {
        Sensitivity = Detector.Sensitivity;
        MinFaceSize = Detector.MinFaceSize.Height;
        MaxFaceSize = Detector.MaxFaceSize.Height;
    }

    public override void Dispose()
    {
        base.Dispose();

        if (ImageSize != null)
            ImageSize.SizeChanged -= ImageSizeOnSizeChanged;

        // Leaving the view in the middle of an edit restores the container and save button as
        // CancelChange would, without storing the drawn size.
        if (IsMaxFaceSizeChangedMode || IsMinFaceSizeChangedMode)
            CancelChange();
    }

    private void ApplyChange()
    {
        // The drawn size goes to whichever value is being edited. With a maximum of 0.3 and a new
        // minimum of 0.4, the minimum is clamped to 0.3 before both are stored.
        var size = GetRelativeSize();
        if (IsMaxFaceSizeChangedMode)
        {
            MaxFaceSize = size;
        }
        else if (IsMinFaceSizeChangedMode)
        {
            MinFaceSize = size;
        }

        if (MinFaceSize > MaxFaceSize)
            MinFaceSize = MaxFaceSize;

        // Sizes reach the detector only here and not through OnPropertyChanged, so a cancelled
        // edit leaves the detector unchanged.
        Detector.MinFaceSize = GeometryHelper.ToAnalyticsSize(MinFaceSize, MinFaceSize);
        Detector.MaxFaceSize = GeometryHelper.ToAnalyticsSize(MaxFaceSize, MaxFaceSize);

        ExitChangeMode();
    }

    private float GetRelativeSize()
    {
        // UpdateRules runs first so that the rule's points match the ellipse as drawn. The size is
        // then derived from the centre point and the edge point of the first shape.
        _constructorFigure.UpdateRules();

        var shapes = _constructorFigure.Shapes[0];
        return GeometryHelper.GetRelativeSize(shapes.Points[0], shapes.Points[1]);
    }

    private void CancelChange()
    {
        ExitChangeMode();
    }

    private void SetMinFaceSize()
    {
        IsMinFaceSizeChangedMode = true;
        // Save stays disabled until ExitChangeMode, so settings cannot be saved in the middle of
        // an edit.
        _saveSettingsProvider.IsSaveBtnEnabled = false;

        // A 256 by 256 fallback is used while the image size is zero or less.
        _constructorFigure = new FaceEllipse
        {
            Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
            Height = ImageSize.Height > 0 ? ImageSize.Height : 256,
        };

        // Both branches give 0.5 minus half the size. For a minimum of 0.4 the edge point is (0.5,
        // 0.3), which is 0.2 from the centre (0.5, 0.5), half the face size.
        var radius = MinFaceSize > 0.5 ? (1 - MinFaceSize) / 2 : 0.5f - MinFaceSize / 2;

        var shapeRule = new ShapeRule(1, "Минимальный размер лица", true, true,
            false,
            [new Point(0.5, 0.5), new Point(0.5, radius)],
            false,
            int.MaxValue, 3, false, null, null, "5 2")
        {
            IsEllipse = true
        };
        Shapes.Add(shapeRule);

        _constructorFigure.Loaded += ConstructorFigureOnLoaded;

        PluginContainer.Content = _constructorFigure;
    }

    private void SetMaxFaceSize()
    {
        IsMaxFaceSizeChangedMode = true;
        _saveSettingsProvider.IsSaveBtnEnabled = false;

        _constructorFigure = new FaceEllipse
        {
            Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
            Height = ImageSize.Height > 0 ? ImageSize.Height : 256,
        };

        // Same geometry as for the minimum: a maximum of 0.8 gives an edge point at (0.5, 0.1),
        // which is 0.4 from the centre.
        var radius = MaxFaceSize > 0.5 ? (1 - MaxFaceSize) / 2 : 0.5f - MaxFaceSize / 2;

        var shapeRule = new ShapeRule(0, "Максимальный размер лица", true, true,
            false,
            [new Point(0.5, 0.5), new Point(0.5, radius)],
            false,
            int.MaxValue, 3, false, null, null, "5 2")
        {
            IsEllipse = true
        };
        Shapes.Add(shapeRule);

        _constructorFigure.Loaded += ConstructorFigureOnLoaded;

        PluginContainer.Content = _constructorFigure;
    }

    /// <summary>
    /// Runs once the figure has loaded after being placed in the container. It binds the figure's
    /// ShapesProperty two-way to Shapes, so the figure draws the rule added by the Set command.
    /// </summary>
    private void ConstructorFigureOnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
        var bind = new Binding
        {
            Mode = BindingMode.TwoWay,
            Source = this,
            Path = new PropertyPath("Shapes"),
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        };
        BindingOperations.SetBinding(_constructorFigure, FaceEllipse.ShapesProperty, bind);
    }

    /// <summary>
    /// Shared by apply, cancel and dispose. It resets both flags and re-enables save, then removes
    /// the rule. It also clears the figure's bindings and Loaded handler before dropping it, so the
    /// discarded figure holds nothing tied to this view model, and finally empties the shared
    /// container.
    /// </summary>
    private void ExitChangeMode()
    {
        IsMinFaceSizeChangedMode = false;
        IsMaxFaceSizeChangedMode = false;

        _saveSettingsProvider.IsSaveBtnEnabled = true;

        Shapes.Clear();

        BindingOperations.ClearAllBindings(_constructorFigure);
        _constructorFigure.Loaded -= ConstructorFigureOnLoaded;
        _constructorFigure = null;
        PluginContainer.Content = null;
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Only sensitivity is written back on change, while the face sizes wait for ApplyChange.
        if (propertyName == nameof(Sensitivity))
            Detector.Sensitivity = Sensitivity;
    }
}
