/*
 * Edits the channel's Object detector: the colour algorithm, an optional total min/max limit, the
 * object size range from the base class, and at most four colour-and-shape entries. Each entry is
 * a ColorShapeViewModel. It gets callbacks that let it start or stop colour picking, remove itself
 * and report edits. Every change to the list or to an entry rebuilds Detector.Shapes from scratch.
 * OnParameterInitialized must run before the other members are used, because ColorObjects is only
 * created there.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public sealed class AnalyticsModuleObjectViewModel
   : ObjectedAnalyticsModuleBase<AnalyticsModuleObject>
{
   /// <summary>
   /// Upper bound on colour entries; CanAddColor turns false once the list holds four.
   /// </summary>
   private const int MaxColors = 4;
   /// <summary>
   /// The entry currently in pick mode, or null. While it is set, the other entries cannot pick a
   /// colour and this entry cannot be removed.
   /// </summary>
   private ColorShapeViewModel? _colorPicking;
   private ObservableCollection<ColorShapeViewModel> _colors;
   private bool _canAddColor;
   private ColorAlgorithm _typeAlgorithm;
   private bool _isEditMaxLimit;
   private bool _isEditMinLimit;
   private float? _minLimit;
   private float? _maxLimit;

   public override ObjectDetectorSettings Detector => (ObjectDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics
                                                       .Detectors.First(d => d.Key
                                                                          == AnalyticsDetectorType.Object).Value;

   public ObservableCollection<ColorShapeViewModel> ColorObjects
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
   /// Only the given entry keeps CanPickColor. The constructor figure is hidden while picking is
   /// active.
   /// </summary>
   private void StartColorPick(ColorShapeViewModel colorVM)
   {
      foreach (ColorShapeViewModel vm in ColorObjects)
         vm.CanPickColor = vm == colorVM;

      _colorPicking = colorVM;

      if (_constructorFigure != null)
         _constructorFigure.Visibility = System.Windows.Visibility.Hidden;
   }

   /// <summary>
   /// Ends picking whichever entry calls it: every entry may pick again and the constructor figure
   /// is shown.
   /// </summary>
   private void StopColorPick(ColorShapeViewModel colorVM)
   {
      _colorPicking = null;
      foreach (ColorShapeViewModel vm in ColorObjects)
         vm.CanPickColor = true;

      if (_constructorFigure != null)
         _constructorFigure.Visibility = System.Windows.Visibility.Visible;
   }

   private void RemoveColor(ColorShapeViewModel colorViewModel)
   {
      // The entry in pick mode is protected from removal.
      if (colorViewModel == _colorPicking) return;

      ColorObjects.Remove(colorViewModel);
   }

   private void OnColorsChanged(object? sender, NotifyCollectionChangedEventArgs args)
      => UpdateDetectorColors();

   private void OnColorChanged(ColorShapeViewModel sender)
      => UpdateDetectorColors();

   private void AddObject()
   {
      // New entries start as a red triangle with limits -1 to 1 and no weight. They may pick a
      // colour only if no other entry is picking. Once the collection handler is attached, adding
      // an entry rebuilds Detector.Shapes.
      var vm = new ColorShapeViewModel(Color.Red, TelreRex.Analytics.SDK.Shape.Triangle,
         new DataLimits { Max = 1f, Min = -1f },
         null,
         StartColorPick, StopColorPick, RemoveColor, OnColorChanged)
      {
         CanPickColor = _colorPicking == null
      };
      ColorObjects.Add(vm);
   }

   public CommandHandler AddObjectCommand
   {
      get;
   }

   public ColorAlgorithm TypeAlgorithm
   {
      get => _typeAlgorithm;
      set => RaisePropertyChanged(ref _typeAlgorithm, value);
   }
   public bool IsEditMaxLimit
   {
      get => _isEditMaxLimit;
      set
      {
         // Reacts only when RaisePropertyChanged returns true. Switching editing off clears
         // MaxLimit.
         if (RaisePropertyChanged(ref _isEditMaxLimit, value))
            if (!_isEditMaxLimit) MaxLimit = null;
      }
   }
   public bool IsEditMinLimit
   {
      get => _isEditMinLimit;
      set
      {
         // Reacts only when RaisePropertyChanged returns true. Switching editing off clears
         // MinLimit.
         if (RaisePropertyChanged(ref _isEditMinLimit, value))
            if (!_isEditMinLimit) MinLimit = null;
      }
   }
   public float? MinLimit
   {
      get => _minLimit;
      set => RaisePropertyChanged(ref _minLimit, value);
   }
   public float? MaxLimit
   {
      get => _maxLimit;
      set => RaisePropertyChanged(ref _maxLimit, value);
   }

   public AnalyticsModuleObjectViewModel(AnalyticServiceHttp httpService)
      : base(httpService)
   {
      AddObjectCommand = new CommandHandler(AddObject, null);
   }

   protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
   {
      base.ShapesOnRemove(sender, e);

      var figure = (RendaTra.ShapeRule)e.OldItems[0];
      Shapes.Remove(figure);
   }

   protected override void OnParameterInitialized()
   {
      base.OnParameterInitialized();

      TypeAlgorithm = Detector.Algorithm;

      OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);

      // A negative or null stored total counts as no limit. For example, Min = -1 gives MinLimit
      // null and IsEditMinLimit false, while Min = 0.5 turns editing on with 0.5. The fields are
      // set directly and notified through base.OnPropertyChanged, so this class's override does
      // not null the detector totals.
      _minLimit = Detector.Total.Min < 0.0f ? null : Detector.Total.Min;
      _maxLimit = Detector.Total.Max < 0.0f ? null : Detector.Total.Max;
      _isEditMaxLimit = MaxLimit >= 0.0f;
      _isEditMinLimit = MinLimit >= 0.0f;
      base.OnPropertyChanged(nameof(MinLimit));
      base.OnPropertyChanged(nameof(MaxLimit));
      base.OnPropertyChanged(nameof(IsEditMinLimit));
      base.OnPropertyChanged(nameof(IsEditMaxLimit));

      ColorObjects = new ObservableCollection<ColorShapeViewModel>(Detector.Shapes
         .Select(shape => new ColorShapeViewModel(
            shape.Color,
            shape.Shape, shape.Limits,
            shape.Weight,
            StartColorPick, StopColorPick, RemoveColor, OnColorChanged)));

      // A detector with no shapes gets one default entry. The collection handler is attached
      // later, so the entry is written to Detector.Shapes here.
      if (Detector.Shapes.Count == 0)
      {
         AddObject();
         UpdateDetectorColors();
      }

      // Needed for the initial list too, since no rebuild may have run. With a single entry, that
      // entry is told it cannot be removed.
      UpdateCanAddColor();
      UpdateCanRemoveColor();

      ColorObjects.CollectionChanged += OnColorsChanged;

      InitDetectorSettings();
   }

   protected override void InternalApply()
   {
      // A null limit leaves the stored total unchanged. Clearing happens in OnPropertyChanged when
      // editing is switched off.
      Detector.Total.Min = MinLimit ?? Detector.Total.Min;
      Detector.Total.Max = MaxLimit ?? Detector.Total.Max;
   }

   protected override void OnPropertyChanged(string? propertyName = null)
   {
      base.OnPropertyChanged(propertyName);

      switch (propertyName)
      {
         case nameof(TypeAlgorithm):
            Detector.Algorithm = TypeAlgorithm;
            break;
         // Entering one size edit mode refreshes CanExecute of the opposite size command.
         case nameof(IsEditMinObjectSizeMode):
            EditMaxObjectSizeCommand.RaiseCanExecuteChanged();
            break;
         case nameof(IsEditMaxObjectSizeMode):
            EditMinObjectSizeCommand.RaiseCanExecuteChanged();
            break;
         case nameof(IsEditMinLimit):
            if (!IsEditMinLimit)
               Detector.Total.Min = null;
            break;
         case nameof(IsEditMaxLimit):
            if (!IsEditMaxLimit)
               Detector.Total.Max = null;
            break;
      }
   }

   protected override void SetMinSize()
      => Detector.MinObjectSize = GetMinSize();

   protected override void SetMaxSize()
      => Detector.MaxObjectSize = GetMaxSize();

   /// <summary>
   /// Rebuilds the whole shape list from the entries. An unset Weight falls back to SourceWeight,
   /// and unset limits fall back to the entry's Limit. For example, MinLimit null with Limit.Min -1
   /// writes -1. Afterwards, the add and remove availability is refreshed.
   /// </summary>
   private void UpdateDetectorColors()
   {
      var shapeListData = new List<ObjectShapeData>();
      for (var i = 0; i < ColorObjects.Count; ++i)
      {
         shapeListData.Add(new ObjectShapeData
         {
            Color = ColorHelper.MediaToDrawingColor(ColorObjects[i].Color),
            Shape = ConvertShape(ColorObjects[i].Shape),
            Weight = ColorObjects[i].Weight ?? ColorObjects[i].SourceWeight,
            Limits = new DataLimits
            {
               Min = ColorObjects[i].MinLimit ?? ColorObjects[i].Limit.Min,
               Max = ColorObjects[i].MaxLimit ?? ColorObjects[i].Limit.Max
            }
         });
      }

      Detector.Shapes = shapeListData;

      UpdateCanAddColor();
      UpdateCanRemoveColor();
   }

   private void UpdateCanAddColor()
   {
      CanAddColor = ColorObjects.Count < MaxColors;
   }

   private void UpdateCanRemoveColor()
   {
      foreach (ColorShapeViewModel vm in ColorObjects)
         vm.Update(ColorObjects.Count > 1);
   }

   /// <summary>
   /// Maps the GUI shape enum to the SDK one; any other value becomes the SDK enum's default.
   /// </summary>
   private TelreRex.Analytics.SDK.Shape ConvertShape(ConfigGUI.Model.Data.ShapeFigure shape)
      => shape switch
      {
         ShapeFigure.Triangle => TelreRex.Analytics.SDK.Shape.Triangle,
         ShapeFigure.Quadrangle => TelreRex.Analytics.SDK.Shape.Quadrangle,
         ShapeFigure.Circle => TelreRex.Analytics.SDK.Shape.Circle,
         _ => default,
      };
}
