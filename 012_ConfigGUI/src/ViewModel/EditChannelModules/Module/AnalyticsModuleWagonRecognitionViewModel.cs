/*
 * Edits the wagon recognition detector settings of a channel and writes each change straight into
 * the detector entry of the channel's analytics. When its parameter arrives, it unpacks the
 * channel info, a save-settings provider and an image size. It then copies the detector values
 * into bindable properties and places a ConstructorFigure editor, holding a detection-area shape,
 * into the shared plugin container. The edit commands add a temporary vertical rule line; applying
 * it turns the line's length into the min or max digit height, and both apply and cancel remove
 * the line and re-enable saving. On save or dispose, the area shape's points are converted back
 * into the detector's region of interest.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using Point = System.Windows.Point;

namespace ConfigGUI.ViewModel.EditChannelModules.Module
{
    public class
        AnalyticsModuleWagonRecognitionViewModel : HttpServiceViewModel<AnalyticsModuleWagonRecognition, DataModel>
    {
        private ISaveSettingsProvider _saveSettingsProvider;

        public ChannelInfo ChannelInfo { get; set; }
        /// <summary>
        /// The detector is looked up again on every access instead of being cached, and First
        /// throws if the analytics has no WagonRecognition entry. ChannelInfo must therefore be set
        /// before any mirrored property changes.
        /// </summary>
        private WagonRecognitionDetectorSettings Detector => (WagonRecognitionDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.WagonRecognition).Value;

        /// <summary>
        /// This container is shared with the common analytics view model; OnParameterInitialized
        /// puts the editor into it and DisposeFigures empties it.
        /// </summary>
        private ContentControl PluginContainer => AnalyticsModuleCommonViewModel.PluginContainer;

        #region Изображение и размеры объекта интереса

        private ImageSize _imageSize;
        public ImageSize ImageSize
        {
            get => _imageSize;
            set => RaisePropertyChanged(ref _imageSize, value);
        }

        private float _threshold;
        public float Threshold
        {
            get => _threshold;
            set => RaisePropertyChanged(ref _threshold, value);
        }

        private float _minDigitDigitHeight;
        /// <summary>
        /// Each set also writes Detector.MinHeight through OnPropertyChanged, and the other
        /// mirrored properties below behave the same way.
        /// </summary>
        public float MinDigitHeight
        {
            get => _minDigitDigitHeight;
            set => RaisePropertyChanged(ref _minDigitDigitHeight, value);
        }

        private float _maxDigitHeight;
        public float MaxDigitHeight
        {
            get => _maxDigitHeight;
            set => RaisePropertyChanged(ref _maxDigitHeight, value);
        }

        private double _waitTime;
        /// <summary>
        /// Held in seconds and converted to a TimeSpan when written to the detector.
        /// </summary>
        public double WaitTime
        {
            get => _waitTime;
            set => RaisePropertyChanged(ref _waitTime, value);
        }

        private bool _skipUnrecognized;
        public bool SkipUnrecognized
        {
            get => _skipUnrecognized;
            set => RaisePropertyChanged(ref _skipUnrecognized, value);
        }

        private RectangleF _rectangle;
        /// <summary>
        /// Normalised detection area; OnParameterInitialized falls back to the full frame (0, 0, 1,
        /// 1).
        /// </summary>
        public RectangleF Rectangle
        {
            get => _rectangle;
            set => RaisePropertyChanged(ref _rectangle, value);
        }

        private bool _isMinDigitSizeEditMode;
        public bool IsMinDigitSizeEditMode
        {
            get => _isMinDigitSizeEditMode;
            // Every change also recomputes CanEditSize.
            private set
            {
                RaisePropertyChanged(ref _isMinDigitSizeEditMode, value);
                RaiseCanEditSize();
            }
        }

        private bool _isMaxDigitSizeEditMode;
        public bool IsMaxDigitSizeEditMode
        {
            get => _isMaxDigitSizeEditMode;
            private set
            {
                RaisePropertyChanged(ref _isMaxDigitSizeEditMode, value);
                RaiseCanEditSize();
            }
        }

        private bool _canEditSize;

        /// <summary>
        /// True only while neither edit mode is active, so the view can block adding a second rule
        /// line while one is pending.
        /// </summary>
        public bool CanEditSize
        {
            get => _canEditSize;
            private set => RaisePropertyChanged(ref _canEditSize, value);
        }

        private void RaiseCanEditSize()
        {
            CanEditSize = !IsMinDigitSizeEditMode && !IsMaxDigitSizeEditMode;
        }

        /// <summary>
        /// Bound two-way into the editor; the detection area is added first, and rule lines are
        /// appended after it.
        /// </summary>
        public ObservableCollection<ShapeRule> Shapes { get; set; } = new ObservableCollection<ShapeRule>();

        public ICommand EditMaxDigitSizeCommand { get; }
        public ICommand EditMinDigitSizeCommand { get; }
        public ICommand CancelChangeCommand { get; }
        public ICommand ApplyChangeCommand { get; }
        private ConstructorFigure _constructorFigure;

        #endregion


        public AnalyticsModuleWagonRecognitionViewModel(AnalyticServiceHttp httpService) : base(httpService)
        {
            EditMaxDigitSizeCommand = new CommandHandler(SetMaxDigitSize);
            EditMinDigitSizeCommand = new CommandHandler(SetMinDigitSize);
            CancelChangeCommand = new RelayCommand(CancelChange);
            ApplyChangeCommand = new RelayCommand(ApplyChange);
        }

        /// <summary>
        /// Apply must run before DisposeFigures, because it needs _constructorFigure, which
        /// DisposeFigures sets to null.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
            Apply();
            DisposeFigures();
        }

        /// <summary>
        /// Drops bindings and the Loaded handler so the editor no longer holds this view model,
        /// then detaches it from the container.
        /// </summary>
        private void DisposeFigures()
        {
            IsMinDigitSizeEditMode = false;
            IsMaxDigitSizeEditMode = false;
            _saveSettingsProvider.IsSaveBtnEnabled = true;
            Shapes.Clear();
            if (_constructorFigure != null)
            {
                BindingOperations.ClearAllBindings(_constructorFigure);
                _constructorFigure.Loaded -= ConstructorFigureOnLoaded;
                _constructorFigure = null;
            }
            PluginContainer.Content = null;
        }

        /// <summary>
        /// UpdateRules runs first so that the editor's edited geometry is in the shapes before they
        /// are read. The value comes from the last rule line. If min exceeds max, min is clamped,
        /// e.g. min 0.4 with max 0.3 gives min 0.3, and both are then written to the detector.
        /// </summary>
        private void ApplyChange()
        {
            _constructorFigure.UpdateRules();

            if (IsMaxDigitSizeEditMode)
            {
                ShapeRule maxDigitsLine = _constructorFigure.Shapes.Last(sh => sh.LineType == LineType.RuleLine);
                MaxDigitHeight = (float)maxDigitsLine.GetRuleLIneLength();
            }

            if (IsMinDigitSizeEditMode)
            {
                ShapeRule minDigitsLine = _constructorFigure.Shapes.Last(sh => sh.LineType == LineType.RuleLine);
                MinDigitHeight = (float)minDigitsLine.GetRuleLIneLength();
            }

            if (MinDigitHeight > MaxDigitHeight)
                MinDigitHeight = MaxDigitHeight;

            Detector.MinHeight = MinDigitHeight;
            Detector.MaxHeight = MaxDigitHeight;

            ExitChangeMode();
        }

        /// <summary>
        /// Keeps the editor's size equal to the image size whenever the image is resized.
        /// </summary>
        private void ImageSizeOnSizeChanged(object sender, EventArgs eventArgs)
        {
            if (_constructorFigure != null)
            {
                _constructorFigure.Width = ImageSize.Width;
                _constructorFigure.Height = ImageSize.Height;
            }
        }

        private void CancelChange()
        {
            ExitChangeMode();
        }

        /// <summary>
        /// Clears both modes, re-enables saving and removes the most recently added shape from
        /// Shapes.
        /// </summary>
        private void ExitChangeMode()
        {
            IsMinDigitSizeEditMode = false;
            IsMaxDigitSizeEditMode = false;
            _saveSettingsProvider.IsSaveBtnEnabled = true;

            var line = _constructorFigure.Shapes.Last();
            Shapes.Remove(line); //Linq Last
        }

        /// <summary>
        /// Draws a vertical line centred on x 0.5 whose length equals MaxDigitHeight in normalised
        /// units. For example, 0.2 gives top 0.4 and the points (0.5, 0.4) and (0.5, 0.6). The new
        /// ID is one past the last shape's ID, or 0 when Shapes is empty. Saving stays disabled
        /// until the edit is applied or cancelled.
        /// </summary>
        private void SetMaxDigitSize()
        {
            IsMaxDigitSizeEditMode = true;
            _saveSettingsProvider.IsSaveBtnEnabled = false;
            double right = 0.5;
            float top = (1 - MaxDigitHeight) / 2;
            int id = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
            ShapeRule line = new ShapeRule(id, "Максимальный размер цифр", false, isRestricted: false, canBeDeleted: false, points: new Point[]
            {
                new Point(right, top),
                new Point(right, top + MaxDigitHeight)
            }, hasMiddlePoints: false, maxPointCount: 2, minPointCount: 3, isCorrectSurround: false, tooltip: null,
            color: null, strokeDashMask: "5 2")
            { LineType = LineType.RuleLine };
            Shapes.Add(line);

        }
        /// <summary>
        /// Same construction as SetMaxDigitSize, using MinDigitHeight for the line length.
        /// </summary>
        private void SetMinDigitSize()
        {
            IsMinDigitSizeEditMode = true;
            _saveSettingsProvider.IsSaveBtnEnabled = false;
            double right = 0.5;
            float top = (1 - MinDigitHeight) / 2;
            int id = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
            ShapeRule line = new ShapeRule(id, "Минимальный размер цифр", false, isRestricted: false, canBeDeleted: false, points: new Point[]
            {
                new Point(right, top),
                new Point(right, top + MinDigitHeight)
            }, hasMiddlePoints: false, maxPointCount: 2, minPointCount: 3, isCorrectSurround: false, tooltip: null,
            color: null, strokeDashMask: "5 2")
            { LineType = LineType.RuleLine };
            Shapes.Add(line);
        }

        private void AddArea()
        {
            // The corners run from top-left clockwise, so the default rectangle yields (0, 0), (1,
            // 0), (1, 1), (0, 1).
            int id = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
            ShapeRule shapeRule = new ShapeRule(id, "Зона детектирования", true, isRestricted: true, canBeDeleted: false, points: new Point[]
            {
                new Point(Rectangle.X, Rectangle.Y),
                new Point(Rectangle.X+ Rectangle.Width, Rectangle.Y),
                new Point(Rectangle.X+ Rectangle.Width, Rectangle.Y+ Rectangle.Height),
                new Point(Rectangle.X, Rectangle.Y+ Rectangle.Height)
            }, hasMiddlePoints: false, maxPointCount: int.MaxValue, minPointCount: 3, isCorrectSurround: false, tooltip: null,
            color: null, strokeDashMask: "5 2");
            Shapes.Add(shapeRule);
        }

        /// <summary>
        /// The Shapes binding is attached only once the editor has loaded.
        /// </summary>
        private void ConstructorFigureOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {

            var setShapesBinding = new Binding()
            {
                Mode = BindingMode.TwoWay,
                Source = this,
                Path = new PropertyPath("Shapes"),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            BindingOperations.SetBinding(_constructorFigure, ConstructorFigure.ShapesProperty, setShapesBinding);
        }

        /// <summary>
        /// Parameter must be a tuple of channel info, save provider and image size, or the cast
        /// throws. Assigning ChannelInfo first lets the property copies below write to the detector
        /// without failing. The editor falls back to 256 when a dimension is not positive. The
        /// Loaded handler is attached before the editor enters the container, so the binding is
        /// made once it loads. AddArea then puts the detection area first in Shapes.
        /// </summary>
        protected override void OnParameterInitialized()
        {
            base.OnParameterInitialized();
            (ChannelInfo, _saveSettingsProvider, ImageSize) =
                ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;

            _saveSettingsProvider.IsSaveBtnEnabled = true;
            _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;

            this.ImageSize.SizeChanged += ImageSizeOnSizeChanged;

            _constructorFigure = new ConstructorFigure
            {
                Width = this.ImageSize.Width > 0 ? this.ImageSize.Width : 256,
                Height = this.ImageSize.Height > 0 ? this.ImageSize.Height : 256,
            };

            Threshold = Detector.Threshold;
            MinDigitHeight = Detector.MinHeight;
            MaxDigitHeight = Detector.MaxHeight;
            WaitTime = Detector.WaitTime.TotalSeconds;
            SkipUnrecognized = Detector.SkipUnrecognized;

            RectangleF rect = Detector.ROI;
            // An empty or NaN rectangle is replaced with the full frame.
            bool isEmpty = rect == RectangleF.Empty;
            bool hasNaN = double.IsNaN(rect.X) ||
                          double.IsNaN(rect.Y) ||
                          double.IsNaN(rect.Width) ||
                          double.IsNaN(rect.Height);
            Rectangle = (isEmpty || hasNaN) ? new RectangleF(0f, 0f, 1f, 1f) : rect;

            _constructorFigure.Loaded += ConstructorFigureOnLoaded;

            PluginContainer.Content = _constructorFigure;
            AddArea();

            RaiseCanEditSize();
        }

        /// <summary>
        /// Routes changes of the mirrored properties into the detector.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Threshold))
            {
                // A zero threshold is replaced with 0.01. That assignment re-enters this method
                // and writes 0.01, and the return keeps 0 from being written.
                if (Threshold == 0)
                {
                    Threshold = 0.01f;
                    return;
                }
                Detector.Threshold = Threshold;
            }
            else if (propertyName == nameof(MinDigitHeight))
            {
                Detector.MinHeight = MinDigitHeight;
            }
            else if (propertyName == nameof(MaxDigitHeight))
            {
                Detector.MaxHeight = MaxDigitHeight;
            }
            else if (propertyName == nameof(WaitTime))
            {
                Detector.WaitTime = TimeSpan.FromSeconds(WaitTime);
            }
            else if (propertyName == nameof(SkipUnrecognized))
            {
                Detector.SkipUnrecognized = SkipUnrecognized;
            }
        }
        /// <summary>
        /// A pending rule-line edit is cancelled first, so its line is removed and Apply reads the
        /// detection area.
        /// </summary>
        private void SaveSettingsProviderOnSaveSettings(object sender, EventArgs e)
        {
            if (IsMaxDigitSizeEditMode)
                CancelChange();
            if (IsMinDigitSizeEditMode)
                CancelChange();
            Apply();
        }

        /// <summary>
        /// Returns early once DisposeFigures has cleared the editor. Otherwise it takes the first
        /// shape (the detection area) and converts its points into the detector's rectangle.
        /// </summary>
        private void Apply()
        {
            if (_constructorFigure == null)
                return;
            _constructorFigure.UpdateRules();

            var line = _constructorFigure.Shapes.First();
            Detector.ROI = GeometryHelper.PointsToRectangle(line.Points);
        }

    }
}
