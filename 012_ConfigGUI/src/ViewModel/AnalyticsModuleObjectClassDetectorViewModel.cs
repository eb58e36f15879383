/*
 * Edits an object-class detector's sensitivity, threshold, object class and minimum/maximum object
 * size for one channel. OnParameterInitialized unpacks the parameter tuple, copies detector values
 * into bindable properties, subscribes to save and image-size events, and puts a ConstructorFigure
 * into a shared plugin container. Property changes write straight back into the detector. Editing
 * a size adds a centred, non-deletable rectangle to Shapes and disables saving. Apply reads the
 * rectangle's size into the detector and keeps minimum no larger than maximum, then Cancel removes
 * the rectangle and re-enables saving. Dispose leaves any edit mode and unhooks every
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;

namespace ConfigGUI.ViewModel
{
    public sealed class AnalyticsModuleObjectClassDetectorViewModel 
        : HttpServiceViewModel<AnalyticsModuleObjectClassDetector, DataModel>
    {
        #region BindingProperties

        private float _sensitivity;
        public float Sensitivity
        {
            get => _sensitivity;
            set => this.RaisePropertyChanged(ref _sensitivity, value);
        }

        private float _threshold;
        public float Threshold 
        {
            get => _threshold;
            set => this.RaisePropertyChanged(ref _threshold, value);
        }

        private ObjectClassType _classes;
        public ObjectClassType Classes 
        {
            get => _classes;
            set => this.RaisePropertyChanged(ref _classes, value);
        }

        private bool _isNeuroTrackingEnabled;
        public bool IsNeuroTrackingEnabled
        {
            get => _isNeuroTrackingEnabled;
            set => this.RaisePropertyChanged(ref _isNeuroTrackingEnabled, value);
        }
        
        private ImageSize _imageSize;
        public ImageSize ImageSize
        {
            get => _imageSize;
            set => this.RaisePropertyChanged(ref _imageSize, value);
        }

        private bool _isEditMinObjectSizeMode;
        public bool IsEditMinObjectSizeMode
        {
            get => _isEditMinObjectSizeMode;
            set => this.RaisePropertyChanged(ref _isEditMinObjectSizeMode, value);
        }
        
        private bool _isEditMaxObjectSizeMode;
        public bool IsEditMaxObjectSizeMode
        {
            get => _isEditMaxObjectSizeMode;
            set => this.RaisePropertyChanged(ref _isEditMaxObjectSizeMode, value);
        }
        
        private double _maxObjWidth;
        public double MaxObjWidth
        {
            get => _maxObjWidth;
            set => this.RaisePropertyChanged(ref _maxObjWidth, value);
        }

        private double _maxObjHeight;
        public double MaxObjHeight
        {
            get => _maxObjHeight;
            set => this.RaisePropertyChanged(ref _maxObjHeight, value);
        }
        
        private double _minObjWidth;
        public double MinObjWidth
        {
            get => _minObjWidth;
            set => this.RaisePropertyChanged(ref _minObjWidth, value);
        }

        private double _minObjHeight;
        public double MinObjHeight
        {
            get => _minObjHeight;
            set => this.RaisePropertyChanged(ref _minObjHeight, value);
        }
        
        #endregion

        #region Commands

        public CommandHandler EditMaxObjectSizeCommand { get; }
        
        public CommandHandler EditMinObjectSizeCommand { get; }
        
        public CommandHandler CancelEditMinObjectSizeCommand { get; }
        
        public CommandHandler ApplyEditMinObjectSizeCommand { get; }
        
        public CommandHandler CancelEditMaxObjectSizeCommand { get; }
        
        public CommandHandler ApplyEditMaxObjectSizeCommand { get; }
        
        #endregion

        public ChannelInfo ChannelInfo { get; set; }

        /// <summary>
        /// Read from a static property, so every instance of this view model places its figure into
        /// the same container.
        /// </summary>
        private ContentControl PluginContainer => EditChannelModules.Module.AnalyticsModuleCommonViewModel.PluginContainer;

        /// <summary>
        /// Looked up on every access. First throws if there is no ObjectClassDetector entry, and
        /// the cast throws if the value has another settings type.
        /// </summary>
        private ObjectClassDetectorSettings Detector => (ObjectClassDetectorSettings) ChannelInfo
            .AnalyticsChannel
            .Analytics
            .Detectors
            .First(d => d.Key == AnalyticsDetectorType.ObjectClassDetector)
            .Value;

        /// <summary> Шейпы фигуры </summary>
        public ObservableCollection<ShapeRule> Shapes { get; set; } = new ObservableCollection<ShapeRule>();

        public AnalyticsModuleObjectClassDetectorViewModel(AnalyticServiceHttp httpService) : base(httpService)
        {
            // Both Edit commands are disabled while either mode is on, so at most one temporary
            // rectangle exists. Apply and Cancel have no CanExecute condition.
            EditMaxObjectSizeCommand = new CommandHandler(EditMaxObjectSize, 
                () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
            EditMinObjectSizeCommand = new CommandHandler(EditMinObjectSize, 
                () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
            CancelEditMinObjectSizeCommand = new CommandHandler(CancelEditMinObjectSize);
            CancelEditMaxObjectSizeCommand = new CommandHandler(CancelEditMaxObjectSize);
            ApplyEditMinObjectSizeCommand = new CommandHandler(ApplyEditMinObjectSize);
            ApplyEditMaxObjectSizeCommand = new CommandHandler(ApplyEditMaxObjectSize);
        }

        #region OverrideParentClass
        
        private ISaveSettingsProvider _saveSettingsProvider;
        
        protected override void OnParameterInitialized()
        {
            base.OnParameterInitialized();

            (ChannelInfo, _saveSettingsProvider, var imageSize) = 
                ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;
      
            // Parameter must be a (ChannelInfo, ISaveSettingsProvider, ImageSize) tuple, unpacked
            // just above; any other type throws InvalidCastException. Saving starts enabled
            // because no edit mode is active yet.
            _saveSettingsProvider.IsSaveBtnEnabled = true;

            Sensitivity = Detector.Sensitivity;
            Threshold = Detector.Threshold;
            
            // Unclassified in the detector is replaced by Human before it is read, so neuro
            // tracking never starts with Unclassified.
            if(Detector.Classes == ObjectClassType.Unclassified)
                Detector.Classes = ObjectClassType.Human;
            
            IsNeuroTrackingEnabled = ChannelInfo.AnalyticsChannel.Analytics.Analyse.NeuroTracking;
            Classes = IsNeuroTrackingEnabled ? Detector.Classes : ObjectClassType.Unclassified;

            MinObjWidth = Detector.MinSize.Width;
            MinObjHeight = Detector.MinSize.Height;
            MaxObjWidth = Detector.MaxSize.Width;
            MaxObjHeight = Detector.MaxSize.Height;
            
            _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;
            
            ImageSize = imageSize;
            ImageSize.SizeChanged += ImageSizeOnSizeChanged;

            // A size of 0 or less means the image size is not known yet, so a 256×256 figure is
            // used until ImageSizeOnSizeChanged sets real dimensions.
            _constructorFigure = new ConstructorFigure
            {
                Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
                Height = ImageSize.Height > 0 ? ImageSize.Height : 256
            };
            _constructorFigure.Loaded += ConstructorFigureOnLoaded;

            // Replaces whatever the shared container held, including another instance's figure.
            PluginContainer.Content = _constructorFigure;
        }

        /// <summary>
        /// Makes Dispose run its teardown only once.
        /// </summary>
        private bool _isDisposed;
        
        public override void Dispose()
        {
            if (_isDisposed) return;

            _isDisposed = true;
            
            try
            {
                base.Dispose();
                
                // Edit modes are cancelled before the figure is released, because the Cancel
                // methods read _constructorFigure.Shapes to find the rectangle.
                if (IsEditMaxObjectSizeMode) CancelEditMaxObjectSize();
                if (IsEditMinObjectSizeMode) CancelEditMinObjectSize();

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
        /// An edit that has not been applied is dropped: the temporary rectangle is removed and
        /// saving is re-enabled, with no size written to the detector.
        /// </summary>
        private void SaveSettingsProviderOnSaveSettings(object sender, EventArgs eventArgs)
        {
            if (IsEditMaxObjectSizeMode) CancelEditMaxObjectSize();
            if (IsEditMinObjectSizeMode) CancelEditMinObjectSize();
        }

        private void ImageSizeOnSizeChanged(object sender, EventArgs e)
        {
            // A zero width or height is ignored, so the figure keeps its last usable size. The
            // field and the property refer to the same ImageSize object.
            if (Math.Abs(_imageSize.Width) < Double.Epsilon || Math.Abs(_imageSize.Height) < Double.Epsilon)
                return;
            
            if (_constructorFigure != null)
            {
                _constructorFigure.Width = ImageSize.Width;
                _constructorFigure.Height = ImageSize.Height;   
            }
        }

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
                // Unclassified is never stored. It is replaced by Human, which runs this method
                // again with Human and writes that value to Detector.
                case nameof(Classes):
                    if(Classes == ObjectClassType.Unclassified)
                        Classes = ObjectClassType.Human;
                    Detector.Classes = Classes;
                    break;
                // Refreshes the other Edit command, whose CanExecute depends on this flag.
                case nameof(IsEditMinObjectSizeMode):
                    EditMaxObjectSizeCommand.RaiseCanExecuteChanged();
                    break;
                case nameof(IsEditMaxObjectSizeMode):
                    EditMinObjectSizeCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        #endregion
        
        #region DrawingLine

        private ConstructorFigure _constructorFigure;

        /// <summary>
        /// При подгрузке фигуры из XAML мы не можем связать исходную коллекцию с коллекцией в фигуре через Binding,
        /// т.к. мы не можем биндить ReadOnlyProperty, мы привязываем наш список зоны
        /// в DataContext, где как известно DataContext наследуемый элемент и с ним мы уже можем связать шейпы
        /// </summary>
        private void ConstructorFigureOnLoaded(object sender, RoutedEventArgs e)
        {
            var binding = new Binding
            {
                Mode = BindingMode.OneWay,
                Source = this,
                Path = new PropertyPath(nameof(Shapes)),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            };
            BindingOperations.SetBinding(_constructorFigure, ConstructorFigure.ShapesProperty, binding);
            
            // Subscribes after SetBinding so the handler goes on the collection the binding has
            // just supplied to the figure.
            _constructorFigure.Shapes.CollectionChanged += ShapesOnCollectionChanged2;
        }

        private void ShapesOnCollectionChanged2(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only removals are mirrored back into Shapes, using the first old item. The other
            // known actions are ignored, and an unknown action throws.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    var item = (ShapeRule) e.OldItems[0];
                    Shapes.Remove(item);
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
        
        private void CancelEditMaxObjectSize()
        {
            IsEditMaxObjectSizeMode = false;
            _saveSettingsProvider.IsSaveBtnEnabled = true;
            // The temporary rectangle is found as the first shape that is a polygon, restricted
            // and not deletable. Both Cancel methods use the same test. First throws if no such
            // shape remains.
            var rule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
            Shapes.Remove(rule);
        }
        
        private void CancelEditMinObjectSize()
        {
            IsEditMinObjectSizeMode = false;
            _saveSettingsProvider.IsSaveBtnEnabled = true;
            var rule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
            Shapes.Remove(rule);
        }
        
        private void EditMaxObjectSize()
        {
            IsEditMaxObjectSizeMode = true;
            _saveSettingsProvider.IsSaveBtnEnabled = false;

            // A zero height is replaced so the rectangle is visible; a zero width is kept.
            if (Math.Abs(MaxObjHeight) < Double.Epsilon)
            {
                MaxObjHeight = 0.1;
            }
        
            // Centres the rectangle in a unit square. For example, width 0.4 and height 0.1 give
            // left 0.3 and top 0.45, with corners (0.3,0.45), (0.7,0.45), (0.7,0.55) and
            // (0.3,0.55).
            var left = (1 - MaxObjWidth) / 2;
            var top = (1 - MaxObjHeight) / 2;
            
            // The id is one more than the last shape's ID, or 0 when Shapes is empty. It is based
            // on the last element, not on the largest ID.
            var id = Shapes.Count > 0 ? Shapes.Last().ID + 1 : 0;
            var shapeRule = new ShapeRule(id, "Максимальный размер объекта", isPolygon: true, isRestricted: true, canBeDeleted: false, points:
                new[] { new Point(left, top), new Point(left + MaxObjWidth, top), new Point(left + MaxObjWidth, top + MaxObjHeight), 
                new Point(left, top + MaxObjHeight) });
            
            Shapes.Add(shapeRule);
        }
        
        private void EditMinObjectSize()
        {
            IsEditMinObjectSizeMode = true;
            _saveSettingsProvider.IsSaveBtnEnabled = false;
            
            if (Math.Abs(MinObjHeight) < Double.Epsilon)
            {
                // A zero height becomes 0.05, half of the default used for the maximum, so the
                // rectangle is visible.
                MinObjHeight = 0.05;
            }
            
            // Uses the same centring as the maximum rectangle; width 0.2 and height 0.05 give left
            // 0.4 and top 0.475.
            var left = (1 - MinObjWidth) / 2;
            var top = (1 - MinObjHeight) / 2;

            var id = Shapes.Count > 0 ? Shapes.Last().ID + 1 : 0;
            var shapeRule = new ShapeRule(id, "Минимальный размер объекта", isPolygon: true, isRestricted: true, canBeDeleted: false, points:
                new[] { new Point(left, top), new Point(left + MinObjWidth, top), new Point(left + MinObjWidth, top + MinObjHeight), 
                new Point(left, top + MinObjHeight) });
           
            Shapes.Add(shapeRule);
        }

        private void ApplyEditMaxObjectSize()
        {
            // UpdateRules runs before the rectangle is read.
            _constructorFigure.UpdateRules();
            
            var rule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
            // The rectangle's size, in the same unit-square terms used to draw it, becomes the new
            // maximum. GeometryHelper converts it to the detector's size type.
            MaxObjWidth = rule.GetRestrictedWidth();
            MaxObjHeight = rule.GetRestrictedHeight();
            
            Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);

            // невозможна ситуация, когда минимальный размер больше максимального, 
            // поэтому мы применим для минимального максимальные параметры
            if (MaxObjHeight < MinObjHeight)
            {
                // Only heights are compared, and the width is copied along with the height.
                // Example: maximum 0.3×0.2 with minimum 0.1×0.25 sets the minimum to 0.3×0.2.
                MinObjHeight = MaxObjHeight;
                MinObjWidth = MaxObjWidth;
                Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);
            }
            
            // Leaves the mode, re-enables saving and removes the rectangle once the values are
            // stored.
            CancelEditMaxObjectSize();
        }
        
        private void ApplyEditMinObjectSize()
        {
            _constructorFigure.UpdateRules();
            
            var rule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
            // The rectangle's size becomes the new minimum, converted the same way as the maximum.
            MinObjWidth = rule.GetRestrictedWidth();
            MinObjHeight = rule.GetRestrictedHeight();
            
            Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);

            // невозможна ситуация, когда минимальный размер больше максимального, 
            // поэтому мы применим для максимального минимальные параметры
            if (MinObjHeight > MaxObjHeight)
            {
                // Example: minimum 0.5×0.4 with maximum 0.6×0.3 sets the maximum to 0.5×0.4. Only
                // the heights decide this.
                MaxObjHeight = MinObjHeight;
                MaxObjWidth = MinObjWidth;
                Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);
            }
            
            // Reuses Cancel to leave min mode and remove the rectangle after the detector is
            // updated.
            CancelEditMinObjectSize();
        }
        
        #endregion
    }
}
