/*
 * Edits the RcFire detector settings of one channel. Sensitivity, event repeat and min/max object
 * size are copied from the channel's detector into bindable properties, and changes to sensitivity
 * and repeat are written straight back in OnPropertyChanged. OnParameterInitialized must run
 * first: it unpacks the channel, the save-settings provider and the image size from Parameter, and
 * it places a ConstructorFigure in the shared plugin container. To edit a size, a dashed
 * restricted rectangle is added to Shapes, which is bound two-way to the figure once the figure
 * loads. Applying reads the rectangle back, keeps min no taller than max, and removes the
 * rectangle. While a size edit is open, saving is disabled and the other edit commands cannot run.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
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

public sealed class AnalyticsModuleRcFireViewModel : HttpServiceViewModel<AnalyticsModuleRcFire, DataModel>
{
  private ISaveSettingsProvider _saveSettingsProvider;
  private float _sensitivity;
  private bool _isEventRepeat;
  private int _eventRepeatSec;
  private bool _isEditMinObjectSizeMode;
  private bool _isEditMaxObjectSizeMode;
  private double _maxObjWidth;
  private double _maxObjHeight;
  private double _minObjWidth;
  private double _minObjHeight;
  private ImageSize _imageSize;
  private AnalyzeAreaEditorViewModel _analyzeAreaEditorViewModel;
  private bool _isDisposed;
  private ConstructorFigure _constructorFigure;
  
  private ChannelInfo ChannelInfo { get; set; }

  /// <summary>
  /// Looks up the RcFire entry on every read, so every write goes to the current channel's settings
  /// object. It needs ChannelInfo to be set, and First throws if the channel has no RcFire
  /// detector.
  /// </summary>
  private RcFireDetectorSettings Detector =>
    (RcFireDetectorSettings)ChannelInfo.AnalyticsChannel
      .Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.RcFire).Value;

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

  /// <summary>
  /// Bound two-way to the figure's ShapesProperty in ConstructorFigureOnLoaded. While a size edit
  /// is open, it holds the temporary size rectangle.
  /// </summary>
  public ObservableCollection<ShapeRule> Shapes { get; set; } = new();


  public AnalyticsModuleRcFireViewModel(AnalyticServiceHttp httpService) : base(httpService)
  {
    // The edit-max, edit-min and analyze-area commands share one guard: none can run while either
    // size edit is open. OnPropertyChanged raises CanExecuteChanged on the commands listed there
    // when a mode flag changes.
    EditMaxObjectSizeCommand = new CommandHandler(EditMaxObjectSize,
      () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);

    EditMinObjectSizeCommand = new CommandHandler(EditMinObjectSize,
      () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);

    // The cancel and apply commands have no guard. Each one looks up the restricted rectangle with
    // First, so it expects its edit to be open.
    CancelEditMinObjectSizeCommand = new CommandHandler(CancelEditMinObjectSize);
    CancelEditMaxObjectSizeCommand = new CommandHandler(CancelEditMaxObjectSize);
    ApplyEditMinObjectSizeCommand = new CommandHandler(ApplyEditMinObjectSize);
    ApplyEditMaxObjectSizeCommand = new CommandHandler(ApplyEditMaxObjectSize);

    EditAnalyzeAreaCommand = new CommandHandler(EditAnalyzeAreaHandler,
      () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
  }

  protected override void OnParameterInitialized()
  {
    (ChannelInfo, _saveSettingsProvider, var imageSize) = ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;
    _saveSettingsProvider.IsSaveBtnEnabled = true;

    // Each assignment goes through OnPropertyChanged, which writes the same value back into
    // Detector and leaves it unchanged.
    Sensitivity = Detector.Sensitivity;
    IsEventRepeat = Detector.IsEventRepeat;
    EventRepeatSec = Detector.EventRepeatSec;

    // The size properties are not written back in OnPropertyChanged; only the apply methods update
    // Detector.MinSize and Detector.MaxSize.
    MinObjWidth = Detector.MinSize.Width;
    MinObjHeight = Detector.MinSize.Height;
    MaxObjWidth = Detector.MaxSize.Width;
    MaxObjHeight = Detector.MaxSize.Height;

    _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;

    ImageSize = imageSize;
    ImageSize.SizeChanged += ImageSizeOnSizeChanged;
    // Uses 256 by 256 while the image size is zero or negative; ImageSizeOnSizeChanged resizes the
    // figure when a real size arrives.
    _constructorFigure = new ConstructorFigure
    {
      Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
      Height = ImageSize.Height > 0 ? ImageSize.Height : 256
    };

    // The Shapes binding is made in the Loaded handler, after the figure has been placed in the
    // plugin container below.
    _constructorFigure.Loaded += ConstructorFigureOnLoaded;
    AnalyticsModuleCommonViewModel.PluginContainer.Content = _constructorFigure;
  }

  /// <summary>
  /// Cancels any open size edit before settings are saved. The temporary rectangle is dropped and
  /// the unapplied size is not kept.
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
    // Ignores a zero width or height, so the figure keeps its previous size instead of collapsing.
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
    var binding = new Binding
    {
      Mode = BindingMode.TwoWay,
      Source = this,
      Path = new PropertyPath("Shapes"),
      UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
    };

    BindingOperations.SetBinding(_constructorFigure, ConstructorFigure.ShapesProperty, binding);

    // Removals made in the figure are mirrored into Shapes; adds, replaces, moves and resets are
    // ignored.
    _constructorFigure.Shapes.CollectionChanged += ShapesOnCollectionChanged;
  }

  private void ShapesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
  {
    switch (e.Action)
    {
      case NotifyCollectionChangedAction.Add:
        break;
      case NotifyCollectionChangedAction.Remove:
        // Removes only OldItems[0]; if several items are removed at once, the rest stay in Shapes.
        Shapes.Remove((ShapeRule)e.OldItems[0]);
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

  protected override void OnPropertyChanged(string propertyName = null)
  {
    // The base call raises PropertyChanged first; the switch then pushes the value into Detector
    // or refreshes the command guards.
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

  private void CancelEditMaxObjectSize()
  {
    IsEditMaxObjectSizeMode = false;
    _saveSettingsProvider.IsSaveBtnEnabled = true;
    // Removes the one restricted, undeletable polygon that EditMaxObjectSize or EditMinObjectSize
    // added. First throws if no such shape exists.
    Shapes.Remove(_constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted));
  }

  private void CancelEditMinObjectSize()
  {
    IsEditMinObjectSizeMode = false;
    _saveSettingsProvider.IsSaveBtnEnabled = true;
    Shapes.Remove(_constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted));
  }

  private void EditMaxObjectSize()
  {
    IsEditMaxObjectSizeMode = true;
    _saveSettingsProvider.IsSaveBtnEnabled = false;

    // A zero height is replaced with 0.1 so the rectangle has some height; width is not adjusted.
    if (Math.Abs(MaxObjHeight) < double.Epsilon)
      MaxObjHeight = 0.1;

    // Sizes are treated as fractions of a unit frame, and the rectangle is centred. For example,
    // width 0.4 and height 0.1 give left 0.3, top 0.45, right 0.7 and bottom 0.55.
    var freeAreaWidth = 1 - MaxObjWidth;
    var freeAreaHeight = 1 - MaxObjHeight;

    var padding = freeAreaWidth / 2;
    var top = freeAreaHeight / 2;

    // The new ID is one above the last shape's ID, or 0 when Shapes is empty.
    var rectId = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;

    var maxObjSizeRule = new ShapeRule(rectId, "Максимальный размер объекта", true, true, false, new[]
    {
      new Point(padding, top),
      new Point(padding + MaxObjWidth, top),
      new Point(padding + MaxObjWidth, top + MaxObjHeight),
      new Point(padding, top + MaxObjHeight)
    }, false, 4, 4, false, null, null, "5 2");

    Shapes.Add(maxObjSizeRule);
  }

  private void EditMinObjectSize()
  {
    IsEditMinObjectSizeMode = true;
    _saveSettingsProvider.IsSaveBtnEnabled = false;

    // Same centring as for max, with a fallback height of 0.05. For example, width 0.2 and height
    // 0.05 give left 0.4 and top 0.475.
    if (Math.Abs(MinObjHeight) < double.Epsilon)
      MinObjHeight = 0.05;

    var freeAreaWidth = 1 - MinObjWidth;
    var freeAreaHeight = 1 - MinObjHeight;

    var padding = freeAreaWidth / 2;
    var top = freeAreaHeight / 2;

    var rectId = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;

    var minObjSizeRule = new ShapeRule(rectId, "Минимальный размер объекта", true, true, false, new[]
    {
      new Point(padding, top),
      new Point(padding + MinObjWidth, top),
      new Point(padding + MinObjWidth, top + MinObjHeight),
      new Point(padding, top + MinObjHeight)
    }, false, 4, 4, false, null, null, "5 2");

    Shapes.Add(minObjSizeRule);
  }

  private void ApplyEditMaxObjectSize()
  {
    // The rectangle is read from the figure's own Shapes after UpdateRules, not from this view
    // model's Shapes.
    _constructorFigure.UpdateRules();

    var maxObjSizeRule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

    MaxObjHeight = maxObjSizeRule.GetRestrictedHeight();
    MaxObjWidth = maxObjSizeRule.GetRestrictedWidth();
    Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);

    // Only heights are compared. If the new max is shorter than min, min takes the whole max size.
    // For example, max 0.2x0.1 with min 0.05x0.15 sets min to 0.2x0.1.
    if (MaxObjHeight < MinObjHeight)
    {
      MinObjHeight = MaxObjHeight;
      MinObjWidth = MaxObjWidth;
      Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);
    }

    // Cancel is reused to close the edit: it clears the mode, re-enables saving and removes the
    // rectangle, while Detector already holds the new sizes.
    CancelEditMaxObjectSize();
  }

  private void ApplyEditMinObjectSize()
  {
    _constructorFigure.UpdateRules();

    var minObjSizeRule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

    MinObjHeight = minObjSizeRule.GetRestrictedHeight();
    MinObjWidth = minObjSizeRule.GetRestrictedWidth();
    Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);

    // Mirror of the max case: a min taller than max raises max to the whole min size, width
    // included.
    if (MinObjHeight > MaxObjHeight)
    {
      MaxObjHeight = MinObjHeight;
      MaxObjWidth = MinObjWidth;
      Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
    }

    CancelEditMinObjectSize();
  }

  /// <summary>
  /// Opens the area editor with the current ROI converted to a mask. The apply callback stores the
  /// edited mask back into Detector.Roi, and both callbacks end in CloseAnalyzeAreaEditor.
  /// </summary>
  private void EditAnalyzeAreaHandler() =>
    AnalyzeAreaEditorViewModel = new AnalyzeAreaEditorViewModel(MaskUtils.GetMask(Detector.Roi),
      false, _imageSize, _saveSettingsProvider,
      CloseAnalyzeAreaEditor, processMask =>
      {
        Detector.Roi = MaskUtils.Create(processMask);
        CloseAnalyzeAreaEditor();
      });

  private void CloseAnalyzeAreaEditor()
  {
    if (AnalyzeAreaEditorViewModel != null)
    {
      AnalyzeAreaEditorViewModel.Dispose();
      AnalyzeAreaEditorViewModel = null;
    }
    // Puts the figure back into the shared plugin container, even when no editor was open.
    AnalyticsModuleCommonViewModel.PluginContainer.Content = _constructorFigure;
  }

  public override void Dispose()
  {
    // Repeated Dispose calls return here and do nothing.
    if (_isDisposed) return;
    _isDisposed = true;

    try
    {
      base.Dispose();

      // The editor is closed and any open size edits are cancelled while _constructorFigure is
      // still set, because the cancel methods read its Shapes.
      CloseAnalyzeAreaEditor();

      if (IsEditMaxObjectSizeMode)
        CancelEditMaxObjectSize();

      if (IsEditMinObjectSizeMode)
        CancelEditMinObjectSize();

      if (_constructorFigure != null)
      {
        //сначала удаляем все привязки
        BindingOperations.ClearAllBindings(_constructorFigure);
        //отписываемся от событий
        _constructorFigure.Loaded -= ConstructorFigureOnLoaded;
        if (_constructorFigure.Shapes != null)
          _constructorFigure.Shapes.CollectionChanged -= ShapesOnCollectionChanged;
        //обнуляем ссылку
        _constructorFigure = null;
      }

      Shapes.Clear();

      // Empties the shared container, which CloseAnalyzeAreaEditor had just refilled with the
      // figure.
      AnalyticsModuleCommonViewModel.PluginContainer.Content = null;
      ImageSize.SizeChanged -= ImageSizeOnSizeChanged;
      _saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
    }
    catch (Exception)
    {
      // ignored
    }
  }
}
