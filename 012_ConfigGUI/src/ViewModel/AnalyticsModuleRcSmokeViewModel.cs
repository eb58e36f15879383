/*
 * Edits the RcSmoke detector settings of one analytics channel. OnParameterInitialized unpacks the
 * channel, save provider and image size, copies the detector's values into bindable properties,
 * and puts a ConstructorFigure into the shared plugin container. Simple values go back to the
 * detector from OnPropertyChanged as soon as they change. Min and max object sizes are edited
 * through a mode that adds a temporary rectangle to Shapes; applying reads the rectangle's size
 * back into the detector, and cancelling removes it. The analyze-area editor temporarily takes
 * over the container, and Dispose leaves any edit mode and undoes the subscriptions.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.Utils;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;

namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleRcSmokeViewModel : HttpServiceViewModel<AnalyticsModuleRcSmoke, DataModel>
{
    /// <summary>
    /// Assigned only in OnParameterInitialized, so any handler or command that runs before that
    /// point would dereference null.
    /// </summary>
    private ISaveSettingsProvider _saveSettingsProvider;
    private float _sensitivity;
    private bool _isEventRepeat;
    private int _eventRepeatSec;
    private bool _isEditMinObjectSizeMode;
    private bool _isEditMaxObjectSizeMode;
    private ChannelInfo ChannelInfo { get; set; }
    private double _maxObjWidth;
    private double _maxObjHeight;
    private double _minObjWidth;
    private double _minObjHeight;
    private ImageSize _imageSize;
    private AnalyzeAreaEditorViewModel _analyzeAreaEditorViewModel;
    /// <summary>
    /// Looks up the RcSmoke entry again on every access, and the cast assumes its value is
    /// RcSmokeDetectorSettings. If the dictionary has no such key, First throws
    /// InvalidOperationException.
    /// </summary>
    private RcSmokeDetectorSettings Detector =>
        (RcSmokeDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.RcSmoke).Value;

    public float Sensitivity
    {
        get => _sensitivity;
        set => RaisePropertyChanged(ref _sensitivity, value);
    }

    public bool IsEventRepeat
    {
        get => _isEventRepeat;
        set => RaisePropertyChanged(ref _isEventRepeat, value);
    }

    public int EventRepeatSec
    {
        get => _eventRepeatSec;
        set => RaisePropertyChanged(ref _eventRepeatSec, value);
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

    public AnalyzeAreaEditorViewModel AnalyzeAreaEditorViewModel
    {
        get => _analyzeAreaEditorViewModel;
        set => RaisePropertyChanged(ref _analyzeAreaEditorViewModel, value);
    }

    public ImageSize ImageSize
    {
        get => _imageSize;
        set => RaisePropertyChanged(ref _imageSize, value);
    }

    public CommandHandler EditMaxObjectSizeCommand { get; }
    public CommandHandler EditMinObjectSizeCommand { get; }
    public CommandHandler CancelEditMinObjectSizeCommand { get; }
    public CommandHandler ApplyEditMinObjectSizeCommand { get; }
    public CommandHandler CancelEditMaxObjectSizeCommand { get; }
    public CommandHandler ApplyEditMaxObjectSizeCommand { get; }
    public CommandHandler EditAnalyzeAreaCommand { get; }
    public ObservableCollection<ShapeRule> Shapes { get; set; } = [];

    public AnalyticsModuleRcSmokeViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        // Both size editors and the area editor share one guard: none of them can start while
        // either size edit mode is active. The cancel and apply commands have no guard.
        EditMaxObjectSizeCommand = new CommandHandler(
                                   EditMaxObjectSize,
                                   () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
        EditMinObjectSizeCommand = new CommandHandler(
                                   EditMinObjectSize,
                                   () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
        CancelEditMinObjectSizeCommand = new CommandHandler(CancelEditMinObjectSize);
        CancelEditMaxObjectSizeCommand = new CommandHandler(CancelEditMaxObjectSize);
        ApplyEditMinObjectSizeCommand = new CommandHandler(ApplyEditMinObjectSize);
        ApplyEditMaxObjectSizeCommand = new CommandHandler(ApplyEditMaxObjectSize);
        EditAnalyzeAreaCommand =
            new CommandHandler(EditAnalyzeAreaHandler, () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
    }

    protected override void OnParameterInitialized()
    {
        // Parameter must be exactly this three-element tuple, or the cast throws
        // InvalidCastException.
        var (channelInfo, saveSettingsProvider, imageSize) = ((ChannelInfo, ISaveSettingsProvider, ImageSize)) Parameter;
        ChannelInfo = channelInfo;
        _saveSettingsProvider = saveSettingsProvider;
        // Saving is enabled here and disabled only while a size edit is open.
        _saveSettingsProvider.IsSaveBtnEnabled = true;

        Sensitivity = Detector.Sensitivity;
        IsEventRepeat = Detector.IsEventRepeat;
        EventRepeatSec = Detector.EventRepeatSec;
        MinObjWidth = Detector.MinSize.Width;
        MinObjHeight = Detector.MinSize.Height;
        MaxObjWidth = Detector.MaxSize.Width;
        MaxObjHeight = Detector.MaxSize.Height;

        _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;
        ImageSize = imageSize;
        ImageSize.SizeChanged += ImageSizeOnSizeChanged;
        // If the image has no positive size yet, the figure starts at 256 by 256, and
        // ImageSizeOnSizeChanged resizes it later.
        _constructorFigure = new ConstructorFigure
                             {
                                 Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
                                 Height = ImageSize.Height > 0 ? ImageSize.Height : 256
                             };
        _constructorFigure.Loaded += ConstructorFigureOnLoaded;
        AnalyticsModuleCommonViewModel.PluginContainer.Content = _constructorFigure;
    }

    /// <summary>
    /// On save, open size edits are cancelled rather than applied, so their rectangles are removed
    /// and unapplied sizes are dropped.
    /// </summary>
    private void SaveSettingsProviderOnSaveSettings(object sender, EventArgs eventArgs)
    {
        if (IsEditMaxObjectSizeMode)
            CancelEditMaxObjectSize();

        if (IsEditMinObjectSizeMode) 
            CancelEditMinObjectSize();
    }

    private void ImageSizeOnSizeChanged(object sender, EventArgs e)
    {
        // Skips the resize when either dimension is zero, so the figure is never set to a zero
        // size.
        if (Math.Abs(_imageSize.Width) < double.Epsilon || Math.Abs(_imageSize.Height) < double.Epsilon)
            return;

        if (_constructorFigure != null)
        {
            _constructorFigure.Width = ImageSize.Width;
            _constructorFigure.Height = ImageSize.Height;
        }
    }

    private void ConstructorFigureOnLoaded(object sender, RoutedEventArgs e)
    {
        // OneTime passes the figure the current Shapes collection object a single time. If Shapes
        // is later replaced with a new collection, the figure keeps the old one.
        var shapesDataContextBinding = new Binding
                                       {
                                           Mode = BindingMode.OneTime,
                                           Source = this,
                                           Path = new PropertyPath("Shapes"),
                                           UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                       };
        BindingOperations.SetBinding(_constructorFigure, ConstructorFigure.ShapesProperty, shapesDataContextBinding);
        _constructorFigure.Shapes.CollectionChanged += ShapesOnCollectionChanged;
    }

    /// <summary>
    /// Only Remove is acted on: the first removed item is also removed from Shapes. Add, Replace,
    /// Move and Reset are ignored, and any other action throws.
    /// </summary>
    private void ShapesOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                break;
            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                Shapes.Remove((ShapeRule)e.OldItems[0]);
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
    /// Writes sensitivity and repeat settings straight into the detector whenever those properties
    /// notify. Each edit-mode flag refreshes the commands whose CanExecute reads it.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        
        switch (propertyName)
        {
            case nameof(Sensitivity):
                Detector.Sensitivity = Sensitivity;
                break;
            case nameof(IsEventRepeat):
                Detector.IsEventRepeat = IsEventRepeat;
                break;
            case nameof(EventRepeatSec):
                Detector.EventRepeatSec = EventRepeatSec;
                break;
            case nameof(IsEditMinObjectSizeMode):
                EditMaxObjectSizeCommand.RaiseCanExecuteChanged();
                EditAnalyzeAreaCommand.RaiseCanExecuteChanged();
                break;
            case nameof(IsEditMaxObjectSizeMode):
                EditMinObjectSizeCommand.RaiseCanExecuteChanged();
                EditAnalyzeAreaCommand.RaiseCanExecuteChanged();
                break;
        }
    }

    /// <summary>
    /// Leaves max edit mode, re-enables saving, and removes the first restricted, non-deletable
    /// polygon in the figure's shapes. First throws if no such shape is present.
    /// </summary>
    private void CancelEditMaxObjectSize()
    {
        IsEditMaxObjectSizeMode = false;
        _saveSettingsProvider.IsSaveBtnEnabled = true;
        Shapes.Remove(_constructorFigure.Shapes.First(sh => sh is { IsPolygon: true, IsRestricted: true, CanBeDeleted: false }));
    }

    /// <summary>
    /// Same steps as CancelEditMaxObjectSize, for the min edit mode.
    /// </summary>
    private void CancelEditMinObjectSize()
    {
        IsEditMinObjectSizeMode = false;
        _saveSettingsProvider.IsSaveBtnEnabled = true;
        Shapes.Remove(_constructorFigure.Shapes.First(sh => sh is { IsPolygon: true, IsRestricted: true, CanBeDeleted: false }));
    }

    /// <summary>
    /// Saving stays disabled until the edit is applied or cancelled.
    /// </summary>
    private void EditMaxObjectSize()
    {
        IsEditMaxObjectSizeMode = true;
        _saveSettingsProvider.IsSaveBtnEnabled = false;
        // A zero height would make a flat rectangle, so 0.1 is used instead. Width is not
        // adjusted.
        if (Math.Abs(MaxObjHeight) < Double.Epsilon)
            MaxObjHeight = 0.1;

        // Centers the rectangle in a frame taken as 1 by 1. For example, width 0.4 and height 0.2
        // give x 0.3 and y 0.4, with corners from (0.3,0.4) to (0.7,0.6).
        var x = (1 - MaxObjWidth) / 2;
        var y = (1 - MaxObjHeight) / 2;
        // The new ID is one more than the last shape's ID (last ID 3 gives 4), or 0 when Shapes is
        // empty.
        var id = Shapes.Count > 0 ? Shapes.Last().ID + 1 : 0;
        var rule = new ShapeRule(id, "Максимальный размер объекта", true, true, false,
            [
                new Point(x, y),
                new Point(x + MaxObjWidth, y),
                new Point(x + MaxObjWidth, y + MaxObjHeight),
                new Point(x, y + MaxObjHeight)
            ],
            false, 4, 4, false, null, null, "5 2");

        Shapes.Add(rule);
    }

    private void EditMinObjectSize()
    {
        IsEditMinObjectSizeMode = true;
        _saveSettingsProvider.IsSaveBtnEnabled = false;
        // A zero minimum height falls back to 0.05, which is half the 0.1 used for the maximum.
        if (Math.Abs(MinObjHeight) < Double.Epsilon)
            MinObjHeight = 0.05;

        // Centered the same way as the max rectangle. For example, width 0.1 and height 0.05 give
        // x 0.45 and y 0.475.
        var x = (1 - MinObjWidth) / 2;
        var y = (1 - MinObjHeight) / 2;
        var id = Shapes.Count > 0 ? Shapes.Last().ID + 1 : 0;
        var rule = new ShapeRule(id, "Минимальный размер объекта", true, true, false,
            [
                new Point(x, y),
                new Point(x + MinObjWidth, y),
                new Point(x + MinObjWidth, y + MinObjHeight),
                new Point(x, y + MinObjHeight)
            ],
            false, 4, 4, false, null, null, "5 2");

        Shapes.Add(rule);
    }

    private void ApplyEditMaxObjectSize()
    {
        // The figure's rules are updated before the rectangle is read, so the size read back is
        // the one after the user's changes.
        _constructorFigure.UpdateRules();
        var rule = _constructorFigure.Shapes.First(sh => sh is { IsPolygon: true, IsRestricted: true, CanBeDeleted: false });
        MaxObjHeight = rule.GetRestrictedHeight();
        MaxObjWidth = rule.GetRestrictedWidth();
        Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
        // Only heights are compared. If the new max height is below the min height, the whole min
        // size is replaced by the max size. For example, max 0.3×0.1 with min 0.2×0.15 makes min
        // 0.3×0.1.
        if (MaxObjHeight < MinObjHeight)
        {
            MinObjHeight = MaxObjHeight;
            MinObjWidth = MaxObjWidth;
            Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);
        }

        // Called last because it removes the rectangle that was read above. It also ends the mode
        // and re-enables saving.
        CancelEditMaxObjectSize();
    }

    private void ApplyEditMinObjectSize()
    {
        // Same read-back step as for the maximum, done before the rectangle is removed.
        _constructorFigure.UpdateRules();
        var rule = _constructorFigure.Shapes.First(sh => sh is { IsPolygon: true, IsRestricted: true, CanBeDeleted: false });
        MinObjHeight = rule.GetRestrictedHeight();
        MinObjWidth = rule.GetRestrictedWidth();
        Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);
        // If the new min height is above the max height, the whole max size is raised to equal the
        // min size. Only heights are compared.
        if (MinObjHeight > MaxObjHeight)
        {
            MaxObjHeight = MinObjHeight;
            MaxObjWidth = MinObjWidth;
            Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
        }

        CancelEditMinObjectSize();
    }

    private void EditAnalyzeAreaHandler()
    {
        // The editor starts from a mask built from the current ROI. Closing it without a result
        // disposes it, while applying first stores the new mask as the detector ROI and then
        // closes.
        AnalyzeAreaEditorViewModel = new AnalyzeAreaEditorViewModel(
            MaskUtils.GetMask(Detector.Roi),
            false,
            _imageSize,
            _saveSettingsProvider,
            CloseAnalyzeAreaEditor,
            processMask =>
            {
                Detector.Roi = MaskUtils.Create(processMask);
                CloseAnalyzeAreaEditor();
            });
    }

    /// <summary>
    /// Safe to call when no editor is open. In every case the figure is put back into the plugin
    /// container.
    /// </summary>
    private void CloseAnalyzeAreaEditor()
    {
        if (AnalyzeAreaEditorViewModel != null)
        {
            AnalyzeAreaEditorViewModel.Dispose();
            AnalyzeAreaEditorViewModel = null;
        }
        AnalyticsModuleCommonViewModel.PluginContainer.Content = _constructorFigure;
    }

    private bool _isDisposed;
    private ConstructorFigure _constructorFigure;

    public override void Dispose()
    {
        // The flag is set before any teardown, so a second call returns at once even if the first
        // call failed partway.
        if (_isDisposed)
            return;

        _isDisposed = true;

        try
        {
            base.Dispose();

            // Open edits are cancelled while _constructorFigure is still set, because the cancel
            // methods read its Shapes.
            CloseAnalyzeAreaEditor();
            if (IsEditMaxObjectSizeMode)
                CancelEditMaxObjectSize();
            if (IsEditMinObjectSizeMode)
                CancelEditMinObjectSize();

            if (_constructorFigure != null)
            {
                // Clears the Shapes binding and removes the handlers this class attached, so the
                // figure no longer points back to this view model.
                BindingOperations.ClearAllBindings(_constructorFigure);
                _constructorFigure.Loaded -= ConstructorFigureOnLoaded;

                if (_constructorFigure.Shapes != null)
                    _constructorFigure.Shapes.CollectionChanged -= ShapesOnCollectionChanged;

                _constructorFigure = null;
            }

            // Empties the view model's Shapes collection before the container and event handlers
            // are released. Any exception thrown during this teardown is caught and ignored.
            Shapes.Clear();

            AnalyticsModuleCommonViewModel.PluginContainer.Content = null;
            ImageSize.SizeChanged -= ImageSizeOnSizeChanged;
            _saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
        }
        catch (Exception)
        {
        }
    }
}
