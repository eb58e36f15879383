/*
 * Edits the hardhat-control detector of a channel: sensitivity, neural-network use, minimum and
 * maximum object size, and a short list of reference colors. When the parameter tuple arrives,
 * OnParameterInitialized copies values out of the detector settings found in the channel and puts
 * a ConstructorFigure drawing surface into the shared plugin container. Changes go back to the
 * detector from OnPropertyChanged, from the apply handlers and from the color handlers. Size
 * editing adds a temporary fixed rectangle to Shapes: apply reads its restricted width and height,
 * cancel removes it, and the save button stays disabled while either edit is open. Dispose unhooks
 * the events hooked during initialization.
 */
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Properties;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using MahApps.Metro.IconPacks;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Clipboard = System.Windows.Clipboard;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;

namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleHardhatControlDetectorViewModel : HttpServiceViewModel<AnalyticsModuleHardhatControlDetector, Model.Data.DataModel>
{
    /// <summary>
    /// Upper bound on Colors.Count, enforced only through CanAddColor in UpdateCanAddColor;
    /// AddColor itself does not check it.
    /// </summary>
    const int MaxColors = 4;

    /// <summary>
    /// The ColorViewModel whose pick is running, or null. StartColorPick sets it and StopColorPick
    /// clears it. RemoveColor refuses to remove it, and AddColor uses it to decide the new entry's
    /// pick flags.
    /// </summary>
    private ColorViewModel _colorPicking;
    private float _sensitivity;
    private ImageSize _imageSize;
    private bool _isEditMinObjectSizeMode;
    private bool _isEditMaxObjectSizeMode;
    /// <summary>
    /// The four size fields are fractions of the frame: EditMaxObjectSize and EditMinObjectSize
    /// centre a rectangle using (1 - size) / 2, which assumes the frame spans 0 to 1.
    /// </summary>
    private double _maxObjWidth;
    private double _maxObjHeight;
    private double _minObjWidth;
    private double _minObjHeight;
    private bool _useColors;
    private ObservableCollection<ColorViewModel> _colors;
    private bool _canAddColor;
    private bool _useNeuro;
    private bool _isNeuroTrackingEnabled;
    private bool _isZonesRoomControlSupported;
    private ConstructorFigure _constructorFigure;
    /// <summary>
    /// Comes from the parameter tuple. Its SaveSettings event closes any open size edit, and its
    /// IsSaveBtnEnabled flag is switched off while an edit is open.
    /// </summary>
    private ISaveSettingsProvider _saveSettingsProvider;
    /// <summary>
    /// Makes Dispose run its teardown only once.
    /// </summary>
    private bool _isDisposed;

    /// <summary>
    /// OnPropertyChanged writes each new value straight to Detector.Sensitivity.
    /// </summary>
    public float Sensitivity
    {
        get => _sensitivity;
        set => RaisePropertyChanged(ref _sensitivity, value);
    }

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

    /// <summary>
    /// OnPropertyChanged runs UpdateDetectorColors on every change. Turning this off empties both
    /// the detector list and Colors.
    /// </summary>
    public bool UseColors
    {
        get => _useColors;
        set => RaisePropertyChanged(ref _useColors, value);
    }

    /// <summary>
    /// UpdateDetectorColors can replace the whole collection, so the instance seen here may change
    /// after UseColors is toggled.
    /// </summary>
    public ObservableCollection<ColorViewModel> Colors
    {
        get => _colors;
        private set => RaisePropertyChanged(ref _colors, value);
    }

    public bool CanAddColor
    {
        get => _canAddColor;
        private set => RaisePropertyChanged(ref _canAddColor, value);
    }

    /// <summary>
    /// OnPropertyChanged copies this value to Detector.UseNeuro.
    /// </summary>
    public bool UseNeuro
    {
        get => _useNeuro;
        set => RaisePropertyChanged(ref _useNeuro, value);
    }

    public bool IsNeuroTrackingEnabled
    {
        get => _isNeuroTrackingEnabled;
        private set => RaisePropertyChanged(ref _isNeuroTrackingEnabled, value);
    }

    public CommandHandler EditMaxObjectSizeCommand { get; }

    public CommandHandler EditMinObjectSizeCommand { get; }

    public CommandHandler CancelEditMinObjectSizeCommand { get; }

    public CommandHandler ApplyEditMinObjectSizeCommand { get; }

    public CommandHandler CancelEditMaxObjectSizeCommand { get; }

    public CommandHandler ApplyEditMaxObjectSizeCommand { get; }

    public CommandHandler AddColorCommand { get; }

    public ChannelInfo ChannelInfo { get; set; }

    /// <summary>
    /// The container belongs to AnalyticsModuleCommonViewModel. This view model sets its Content to
    /// the figure during initialization and clears it in Dispose.
    /// </summary>
    private ContentControl PluginContainer => AnalyticsModuleCommonViewModel.PluginContainer;

    /// <summary>
    /// Looked up again on every access. First throws if the channel has no HardhatControl entry,
    /// the cast fails if that entry holds another settings type, and ChannelInfo must already be
    /// set.
    /// </summary>
    private HardhatControlDetectorSettings Detector => (HardhatControlDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
        .First(d => d.Key == AnalyticsDetectorType.HardhatControl).Value;

    /// <summary>
    /// Once the figure has loaded, this collection is bound two-way to
    /// ConstructorFigure.ShapesProperty. During a size edit it holds the temporary rectangle.
    /// </summary>
    public ObservableCollection<ShapeRule> Shapes { get; } = [];

    /// <summary>
    /// AddColor seeds every new entry from Palette[1].
    /// </summary>
    public static readonly System.Drawing.Color[] Palette =
    [
        System.Drawing.Color.FromArgb(250, 108, 108),
        System.Drawing.Color.Red,
        System.Drawing.Color.FromArgb(255, 128, 64),
        System.Drawing.Color.FromArgb(0, 0, 255),
    ];

    public AnalyticsModuleHardhatControlDetectorViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        // Both edit commands are enabled only when neither edit mode is on, so at most one size
        // rectangle is open at a time.
        EditMaxObjectSizeCommand = new CommandHandler(EditMaxObjectSize, () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
        EditMinObjectSizeCommand = new CommandHandler(EditMinObjectSize, () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
        CancelEditMinObjectSizeCommand = new CommandHandler(CancelEditMinObjectSize);
        CancelEditMaxObjectSizeCommand = new CommandHandler(CancelEditMaxObjectSize);
        ApplyEditMinObjectSizeCommand = new CommandHandler(ApplyEditMinObjectSize);
        ApplyEditMaxObjectSizeCommand = new CommandHandler(ApplyEditMaxObjectSize);
        AddColorCommand = new CommandHandler(AddColor);
    }


    public bool IsZonesRoomControlSupported
    {
        get => _isZonesRoomControlSupported;
        set => RaisePropertyChanged(ref _isZonesRoomControlSupported, value);
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();

        (ChannelInfo, _saveSettingsProvider, var imageSize) = ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;

        _saveSettingsProvider.IsSaveBtnEnabled = true;

        Sensitivity = Detector.Sensitivity;
        MinObjWidth = Detector.MinHumanSize.Width;
        MinObjHeight = Detector.MinHumanSize.Height;
        MaxObjWidth = Detector.MaxHumanSize.Width;
        MaxObjHeight = Detector.MaxHumanSize.Height;

        IsNeuroTrackingEnabled = ChannelInfo.AnalyticsChannel.Analytics.Analyse.NeuroTracking;
        // If the channel has neuro tracking off, UseNeuro starts false even when the detector has
        // UseNeuro set.
        UseNeuro = Detector.UseNeuro && IsNeuroTrackingEnabled;

        _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;

        ImageSize = imageSize;
        // The figure is resized through this handler when the image size is reported later.
        ImageSize.SizeChanged += ImageSizeOnSizeChanged;

        // Uses 256 for any dimension that is not yet positive, so the figure never starts at zero
        // size.
        _constructorFigure = new ConstructorFigure()
        {
            Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
            Height = ImageSize.Height > 0 ? ImageSize.Height : 256
        };

        // The Shapes binding waits for the figure's Loaded event; see ConstructorFigureOnLoaded.
        _constructorFigure.Loaded += ConstructorFigureOnLoaded;

        PluginContainer.Content = _constructorFigure;

        // Each entry gets this view model's callbacks, so picking, removal and color edits all
        // route back here.
        Colors = new ObservableCollection<ColorViewModel>(
            Detector.Colors.Select(color =>
                new ColorViewModel(color,
                    StartColorPick, StopColorPick, RemoveColor, OnColorChanged)));

        // UseColors starts true only when the detector already holds at least one color.
        UseColors = Detector.Colors.Count > 0;

        // Обновляем возможность добавления нового цвета
        UpdateCanAddColor();
        
        IsZonesRoomControlSupported = ServerFeatures.IsZonesRoomControlSupported(GetVersion());
        Colors.CollectionChanged += OnColorsChanged;
    }

    private Version GetVersion()
    {
        var apiVersion = Model.Data.ActiveServer.Data.ServerInfo.ApiVersion;

        if (string.IsNullOrEmpty(apiVersion))
            return new Version(1, 0, 0, 0);

        
        if(Version.TryParse(apiVersion, out Version version))
            return version;

        return new Version(1, 0, 0, 0);
    }

    /// <summary>
    /// Any open edit is cancelled before _constructorFigure is set to null, because the cancel
    /// methods search the figure's Shapes for the rectangle. Any exception during teardown is
    /// caught and ignored, and later steps in the try block are skipped.
    /// </summary>
    public override void Dispose()
    {
        if (_isDisposed)
            return;

        _isDisposed = true;

        try
        {
            base.Dispose();

            Colors.CollectionChanged -= OnColorsChanged;

            if (IsEditMaxObjectSizeMode)
                CancelEditMaxObjectSize();

            if (IsEditMinObjectSizeMode)
                CancelEditMinObjectSize();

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
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// On save, an open size edit is discarded rather than applied. The temporary rectangle is
    /// removed, and the detector keeps the last applied sizes.
    /// </summary>
    private void SaveSettingsProviderOnSaveSettings(object sender, EventArgs eventArgs)
    {
        if (IsEditMaxObjectSizeMode)
            CancelEditMaxObjectSize();

        if (IsEditMinObjectSizeMode)
            CancelEditMinObjectSize();
    }

    /// <summary>
    /// Size changes where either dimension is zero are ignored, so the figure keeps its last usable
    /// size.
    /// </summary>
    private void ImageSizeOnSizeChanged(object sender, EventArgs e)
    {
        if (Math.Abs(_imageSize.Width) < double.Epsilon || Math.Abs(_imageSize.Height) < double.Epsilon)
            return;

        if (_constructorFigure != null)
        {
            _constructorFigure.Width = ImageSize.Width;
            _constructorFigure.Height = ImageSize.Height;
        }
    }

    /// <summary>
    /// Routes property changes to the detector and refreshes command states. Each edit-mode flag
    /// refreshes only the other edit command.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        switch (propertyName)
        {
            case nameof(Sensitivity):
                Detector.Sensitivity = Sensitivity;
                break;
            case nameof(IsEditMinObjectSizeMode):
                EditMaxObjectSizeCommand.RaiseCanExecuteChanged();
                break;
            case nameof(IsEditMaxObjectSizeMode):
                EditMinObjectSizeCommand.RaiseCanExecuteChanged();
                break;
            case nameof(UseColors):
                UpdateDetectorColors();
                break;
            case nameof(UseNeuro):
                Detector.UseNeuro = UseNeuro;
                break;
        }
    }

    /// <summary>
    /// The binding source is this view model, so the figure sees the same Shapes collection. The
    /// handler is hooked after SetBinding, so it is attached to the collection the binding
    /// supplied.
    /// </summary>
    private void ConstructorFigureOnLoaded(object sender, RoutedEventArgs e)
    {
        var setting = new Binding
        {
            Mode = BindingMode.TwoWay,
            Source = this,
            Path = new PropertyPath(nameof(Shapes)),
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
        };

        BindingOperations.SetBinding(_constructorFigure, ConstructorFigure.ShapesProperty, setting);
        _constructorFigure.Shapes.CollectionChanged += ShapesOnCollectionChanged2;
    }

    /// <summary>
    /// Only removals made in the figure are mirrored into Shapes, and only the first item in
    /// OldItems. Other known actions are ignored, and an undefined action value throws.
    /// </summary>
    private void ShapesOnCollectionChanged2(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                break;
            case NotifyCollectionChangedAction.Remove:
                ShapeRule sh = (ShapeRule)e.OldItems[0];
                Shapes.Remove(sh);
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
    /// Finds the rectangle by the flags the edit methods gave it: polygon, restricted and not
    /// deletable. First throws if no such shape exists. The min variant below is the same apart
    /// from the flag it clears.
    /// </summary>
    private void CancelEditMaxObjectSize()
    {
        IsEditMaxObjectSizeMode = false;

        _saveSettingsProvider.IsSaveBtnEnabled = true;

        var sh = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

        Shapes.Remove(sh);
    }

    private void CancelEditMinObjectSize()
    {
        IsEditMinObjectSizeMode = false;
        
        _saveSettingsProvider.IsSaveBtnEnabled = true;

        var sh = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

        Shapes.Remove(sh);
    }

    /// <summary>
    /// Opens a rectangle centred in the frame. For example, width 0.3 and height 0.5 give x = 0.35
    /// and y = 0.25, with corners from (0.35, 0.25) to (0.65, 0.75).
    /// </summary>
    private void EditMaxObjectSize()
    {
        IsEditMaxObjectSizeMode = true;

        _saveSettingsProvider.IsSaveBtnEnabled = false;

        // A zero height becomes 0.1 so the rectangle has visible height. Width gets no such
        // default.
        if (Math.Abs(MaxObjHeight) < double.Epsilon)
        {
            MaxObjHeight = 0.1;
        }

        var x = (1 - MaxObjWidth) / 2;
        var y = (1 - MaxObjHeight) / 2;

        // The new ID is the last shape's ID plus 1, or 0 when Shapes is empty.
        int id = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
        Shapes.Add(new ShapeRule(
            id: id,
            name: "Максимальный размер объекта",
            isPolygon: true, isRestricted: true,
            canBeDeleted: false,
            points: [
                new Point(x, y),
                new Point(x + MaxObjWidth, y),
                new Point(x + MaxObjWidth, y + MaxObjHeight),
                new Point(x, y + MaxObjHeight)
            ],
            minPointCount: 4, maxPointCount: 4));
    }

    private void EditMinObjectSize()
    {
        IsEditMinObjectSizeMode = true;

        _saveSettingsProvider.IsSaveBtnEnabled = false;

        // A zero minimum height becomes 0.05, half the default used for the maximum.
        if (Math.Abs(MinObjHeight) < double.Epsilon)
        {
            MinObjHeight = 0.05;
        }

        var x = (1 - MinObjWidth) / 2;
        var y = (1 - MinObjHeight) / 2;

        int id = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;

        Shapes.Add(new ShapeRule(
            id: id,
            name: "Минимальный размер объекта",
            isPolygon: true, isRestricted: true,
            canBeDeleted: false,
            points: [
                new Point(x, y),
                new Point(x + MinObjWidth, y),
                new Point(x + MinObjWidth, y + MinObjHeight),
                new Point(x, y + MinObjHeight)
            ],
            minPointCount: 4,
            maxPointCount: 4));
    }

    /// <summary>
    /// Stores the rectangle's size as the new maximum, then keeps the minimum no taller than it.
    /// For example, max height 0.2 with min height 0.3 sets the minimum to the maximum's width and
    /// height. CancelEditMaxObjectSize then removes the rectangle and turns the save button back
    /// on.
    /// </summary>
    private void ApplyEditMaxObjectSize()
    {
        _constructorFigure.UpdateRules();  // нужно обновить границы в ShapeRules после ресайза

        var sh = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

        MaxObjWidth = sh.GetRestrictedWidth();
        MaxObjHeight = sh.GetRestrictedHeight();

        Detector.MaxHumanSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);

        if (MaxObjHeight < MinObjHeight)
        {
            MinObjHeight = MaxObjHeight;
            MinObjWidth = MaxObjWidth;
            Detector.MinHumanSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);
        }

        CancelEditMaxObjectSize();
    }

    /// <summary>
    /// Mirror of ApplyEditMaxObjectSize. A new minimum taller than the maximum raises the maximum
    /// to the same width and height.
    /// </summary>
    private void ApplyEditMinObjectSize()
    {
        _constructorFigure.UpdateRules(); // нужно обновить границы в ShapeRules после ресайза

        var sh = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

        MinObjWidth = sh.GetRestrictedWidth();
        MinObjHeight = sh.GetRestrictedHeight();

        Detector.MinHumanSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);

        if (MinObjHeight > MaxObjHeight)
        {
            MaxObjHeight = MinObjHeight;
            MaxObjWidth = MinObjWidth;
            Detector.MaxHumanSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
        }

        CancelEditMinObjectSize();
    }

    #region Colors

    /// <summary>
    /// Only the chosen entry keeps the chosen kind of pick (popup or normal) enabled. Every entry
    /// loses the other kind, and the figure is hidden while the pick runs.
    /// </summary>
    private void StartColorPick(ColorViewModel colorVM, bool isPopupColor)
    {
        foreach (var color in Colors)
        {
            if (isPopupColor)
            {
                color.CanPickPopupColor = ReferenceEquals(color, colorVM);
                color.CanPickColor = false;
            }
            else
            {
                color.CanPickColor = ReferenceEquals(color, colorVM);
                color.CanPickPopupColor = false;
            }
        }

        _colorPicking = colorVM;

        if (_constructorFigure is not null)
            _constructorFigure.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Re-enables both kinds of pick on every entry and shows the figure again, whichever entry
    /// stopped.
    /// </summary>
    private void StopColorPick(ColorViewModel colorVM, bool isPopupColor)
    {
        foreach (var color in Colors)
        {
            color.CanPickColor = true;
            color.CanPickPopupColor = true;
        }

        _colorPicking = null;

        if (_constructorFigure is not null)
            _constructorFigure.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// New entries can start a pick only if no pick is running. Colors.Add also fires
    /// OnColorsChanged, so the detector list is rebuilt again through UpdateDetectorColors.
    /// </summary>
    private void AddColor()
    {
        var colorViewModel = new ColorViewModel(Palette[1], StartColorPick, StopColorPick, RemoveColor, OnColorChanged);

        colorViewModel.CanPickColor = _colorPicking is null;
        colorViewModel.CanPickPopupColor = _colorPicking is null;

        Colors.Add(colorViewModel);

        Detector.Colors = Colors.Select(colorVm => ColorHelper.MediaToDrawingColor(colorVm.Color)).ToList();
    }

    /// <summary>
    /// The entry being picked cannot be removed. Any other removal reaches the detector through
    /// OnColorsChanged.
    /// </summary>
    private void RemoveColor(ColorViewModel colorViewModel)
    {
        if (ReferenceEquals(colorViewModel, _colorPicking))
        {
            return;
        }

        Colors.Remove(colorViewModel);
    }

    private void OnColorsChanged(object sender, NotifyCollectionChangedEventArgs args) =>
        UpdateDetectorColors();

    private void OnColorChanged(ColorViewModel sender) =>
        UpdateDetectorColors();

    /// <summary>
    /// With UseColors on, the detector gets Colors converted to System.Drawing colors. With it off,
    /// the detector gets an empty list and Colors is replaced by a new empty collection, and the
    /// CollectionChanged handler moves to that new collection. Re-enabling therefore starts with no
    /// colors.
    /// </summary>
    private void UpdateDetectorColors()
    {
        Detector.Colors = UseColors
            ? Colors.Select(colorVm => ColorHelper.MediaToDrawingColor(colorVm.Color)).ToList()
            : [];

        // Если отключили флаг UseColors, то очищаем коллекцию цветов
        var colors = UseColors
            ? Colors
            : [];

        if (!ReferenceEquals(colors, Colors))
        {
            Colors.CollectionChanged -= OnColorsChanged;
            colors.CollectionChanged += OnColorsChanged;
        }

        Colors = colors;

        // Обновляем возможность добавления нового цвета
        UpdateCanAddColor();
    }

    /// <summary>
    /// Runs after initialization and after each UpdateDetectorColors. Adding or removing an entry
    /// reaches it through OnColorsChanged.
    /// </summary>
    private void UpdateCanAddColor()
    {
        // Разрешаем добавление, только если UseColors включен и коллекция Colors имеет меньше 4 элементов
        CanAddColor = UseColors && Colors.Count < MaxColors;
    }
    #endregion
}
