/*
 * Edits the settings of the hidden-face detector for one analytics channel: a detection-zone
 * polygon, minimum and maximum face sizes, and a minimum hiding time. The zone is shown as an
 * editable shape in the base class's Shapes collection and is written back to the detector's Area
 * on apply. Face sizes are edited on a separate FaceEllipse placed in a shared container. Entering
 * an edit mode adds a temporary ellipse rule to ShapesFaceSize, which the figure sees through a
 * binding made when it loads, and apply or cancel removes it again. OnParameterInitialized must
 * run before any edit, since it creates the figure and loads the stored values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ConfigGUI.Model;
using ConfigGUI.Resources.Controls;
using ConfigGUI.View.EditChannelModules.Module;
using Config.GUI.Helpers.Wpf;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;

namespace ConfigGUI.ViewModel.EditChannelModules.Module
{
    public class AnalyticsModuleHiddenFaceViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleHiddenFace>
    {
        /// <summary>
        /// Looked up again on every access. First throws if the channel has no HiddenFace detector,
        /// and the cast assumes that entry holds HiddenFaceDetectorSettings.
        /// </summary>
        public override HiddenFaceDetectorSettings Detector => 
            (HiddenFaceDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.HiddenFace).Value;


        #region [.field's.]

        private bool _isMaxLineCount;

        #region [.face.]

        private FaceEllipse _faceFigure;
        /// <summary>
        /// Detector zone as loaded or last applied; InitDetectorSettings reads it, so it must be
        /// set before that call.
        /// </summary>
        private Polygon _polygon;

        private bool _isEditMinFaceSizeMode;
        private bool _isEditMaxFaceSizeMode;
        /// <summary>
        /// Relative sizes as plain floats; only the Height of the stored sizes is read into them,
        /// and they reach the detector only through the Apply commands.
        /// </summary>
        private float _minFaceSize;
        private float _maxFaceSize;
        private double _minHidingTime;

        #endregion

        #endregion

        #region [.properties.]

        private ContentControl FacePluginContainer => AnalyticsModuleCommonViewModel.FacesModulesContainer;

        public bool IsMaxLineCount
        {
            get => _isMaxLineCount;
            set => RaisePropertyChanged(ref _isMaxLineCount, value);
        }

        #region [.face.]

        public ICommand EditMaxFaceSizeCommand { get; }
        public ICommand EditMinFaceSizeCommand { get; }
        public ICommand CancelEditMinFaceSizeCommand { get; }
        public ICommand ApplyEditMinFaceSizeCommand { get; }
        public ICommand CancelEditMaxFaceSizeCommand { get; }
        public ICommand ApplyEditMaxFaceSizeCommand { get; }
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
        public double MinHidingTime
        {
            get => _minHidingTime;
            set => RaisePropertyChanged(ref _minHidingTime, value);
        }

        /// <summary>
        /// Temporary size-editing rules; the face figure's Shapes property is bound to this
        /// collection, so adding or removing here shows or hides the ellipse.
        /// </summary>
        public ObservableCollection<ShapeRule> ShapesFaceSize { get; set; } = new();

        #endregion

        #endregion

        #region ctor

        public AnalyticsModuleHiddenFaceViewModel(AnalyticServiceHttp httpService) : base(httpService)
        {
            EditMaxFaceSizeCommand = new CommandHandler(EditMaxFaceSize);
            EditMinFaceSizeCommand = new CommandHandler(EditMinFaceSize);
            CancelEditMaxFaceSizeCommand = new CommandHandler(CancelEditMaxFace);
            CancelEditMinFaceSizeCommand = new CommandHandler(CancelEditMinFace);
            ApplyEditMaxFaceSizeCommand = new CommandHandler(ApplyEditMaxFaceSize);
            ApplyEditMinFaceSizeCommand = new CommandHandler(ApplyEditMinFaceSize);
        }

        #endregion

        #region [.private methods.]

        private float GetRelativeSize()
        {
            // Refreshes the figure's rules first so the size reflects the ellipse as the user last
            // dragged it.
            _faceFigure.UpdateRules();
            // Uses the first shape's first two points, which EditMin/EditMaxFaceSize created as a
            // centre and an edge point.
            var faceRect = _faceFigure.Shapes[0];
            return GeometryHelper.GetRelativeSize(faceRect.Points[0], faceRect.Points[1]);
        }

        private void ApplyEditMaxFaceSize()
        {
            var relativeSize = GetRelativeSize();
            MaxFaceSize = relativeSize;
            // Keeps Min <= Max: shrinking Max below the current Min pulls Min down to match.
            if (MinFaceSize > MaxFaceSize)
                MinFaceSize = MaxFaceSize;

            // Both sizes are written as squares, width equal to height, and both are rewritten
            // because Min may have just changed.
            Detector.MaxFaceSize = GeometryHelper.ToAnalyticsSize(MaxFaceSize, MaxFaceSize);
            Detector.MinFaceSize = GeometryHelper.ToAnalyticsSize(MinFaceSize, MinFaceSize);
            CancelEditMaxFace();
        }

        private void ApplyEditMinFaceSize()
        {
            var relativeSize = GetRelativeSize();
            MinFaceSize = relativeSize;
            // Here Min is clamped to Max rather than Max raised, so a Min larger than Max ends up
            // equal to Max.
            if (MinFaceSize > MaxFaceSize)
                MinFaceSize = MaxFaceSize;

            Detector.MinFaceSize = GeometryHelper.ToAnalyticsSize(MinFaceSize, MinFaceSize);
            Detector.MaxFaceSize = GeometryHelper.ToAnalyticsSize(MaxFaceSize, MaxFaceSize);
            CancelEditMinFace();
        }

        private void CancelEditMaxFace()
        {
            IsEditMaxFaceSizeMode = false;
            // Undoes the locks set when editing began, whether the edit was applied or dropped.
            SaveSettingsProvider.IsSaveBtnEnabled = true;
            // Picks the temporary edit rule out of the figure's shapes; First throws if it is not
            // there, so this needs an edit mode to be active and the binding to be live.
            var shape = _faceFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
            ShapesFaceSize.Remove(shape);
            foreach (var frameElement in Shapes)
                frameElement.IsEditable = true;
        }

        private void CancelEditMinFace()
        {
            IsEditMinFaceSizeMode = false;
            SaveSettingsProvider.IsSaveBtnEnabled = true;
            var shape = _faceFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
            ShapesFaceSize.Remove(shape);
            foreach (var frameElement in Shapes)
                frameElement.IsEditable = true;
        }

        private void EditMinFaceSize()
        {
            IsEditMinFaceSizeMode = true;
            SaveSettingsProvider.IsSaveBtnEnabled = false;
            // Places the edge point so its distance from the centre at 0.5 is half the size,
            // mirrored for sizes over 0.5: size 0.2 gives 0.5 − 0.1 = 0.4, size 0.8 gives (1 −
            // 0.8) / 2 = 0.1. Both branches give 0.25 at exactly 0.5.
            var width = MinFaceSize > 0.5 ? (1 - MinFaceSize) / 2 : 0.5f - MinFaceSize / 2;
            var shapeRuleRect = new ShapeRule(1, "Минимальный размер лица", true, true, false, [new(0.5, 0.5), new(0.5, width)],
                hasMiddlePoints: false, maxPointCount: int.MaxValue, minPointCount: 3, strokeDashMask: "5 2")
            {
                IsEllipse = true,
            };
            // The zone shapes are locked while a size is edited so only the ellipse can be
            // dragged.
            foreach (var frameElement in Shapes)
                frameElement.IsEditable = false;
            shapeRuleRect.ZIndex = 100;
            ShapesFaceSize.Add(shapeRuleRect);
        }

        private void EditMaxFaceSize()
        {
            IsEditMaxFaceSizeMode = true;
            SaveSettingsProvider.IsSaveBtnEnabled = false;
            var width = MaxFaceSize > 0.5 ? (1 - MaxFaceSize) / 2 : 0.5f - MaxFaceSize / 2;
            var shapeRuleRect = new ShapeRule(0, "Максимальный размер лица", true, true, false, [new(0.5, 0.5), new(0.5, width)],
                hasMiddlePoints: false, maxPointCount: int.MaxValue, minPointCount: 3, strokeDashMask: "5 2")
            {
                IsEllipse = true,
            };
            foreach (var frameElement in Shapes)
                frameElement.IsEditable = false;
            shapeRuleRect.ZIndex = 100;
            ShapesFaceSize.Add(shapeRuleRect);
        }

        /// <summary>
        /// Object-size limits from the base class go to MinObjectSize/MaxObjectSize, separate from
        /// the face-size limits above.
        /// </summary>
        protected override void SetMinSize() => Detector.MinObjectSize = GetMinSize();
        protected override void SetMaxSize() => Detector.MaxObjectSize = GetMaxSize();

        /// <summary>
        /// The binding is set on Loaded so it attaches to the figure once it is part of the visual
        /// tree; OneWay means the figure only reads ShapesFaceSize.
        /// </summary>
        private void FaceConstructorFigureOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var shapeBinding = new Binding()
            {
                Mode = BindingMode.OneWay,
                Source = this,
                Path = new PropertyPath(nameof(ShapesFaceSize)),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            };

            BindingOperations.SetBinding(_faceFigure, FaceEllipse.ShapesProperty, shapeBinding);
        }

        #endregion

        #region [.Init.]


        protected override void OnParameterInitialized()
        {
            base.OnParameterInitialized();
            // The figure must exist before the size values are set, since the edit and apply paths
            // reach it through _faceFigure.
            InitFaceFigureContainer();
            OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);
            MinFaceSize = Detector.MinFaceSize.Height;
            MaxFaceSize = Detector.MaxFaceSize.Height;
            MinHidingTime = Detector.MinHidingTime.TotalSeconds;

            _polygon = Detector.Area;

            InitDetectorSettings();
        }

        private void InitFaceFigureContainer()
        {
            _faceFigure = new FaceEllipse()
            {
                Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
                Height = ImageSize.Height > 0 ? ImageSize.Height : 256,
            };
            _faceFigure.Loaded += FaceConstructorFigureOnLoaded;
            FacePluginContainer.Content = _faceFigure;
        }

        #endregion

        #region [.property handlers.]

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The hiding time is the only value pushed to the detector on change, in seconds: 2.5
            // becomes a 2.5-second TimeSpan.
            if (propertyName == nameof(MinHidingTime))
                Detector.MinHidingTime = TimeSpan.FromSeconds(MinHidingTime);
        }

        #endregion

        #region [.override.]

        protected override void InitDetectorSettings()
        {
            var poly = new List<Point>();
            // Copies the detector's points into WPF points so the zone can be drawn as an editable
            // rule.
            foreach (var point in _polygon.Points)
            {
                var x = point.X;
                var y = point.Y;
                poly.Add(new((double)x, (double)y));
            }

            var line = new ShapeRule(1, "Зона детектирования", true, false, false, [.. poly], true, 8, 3, strokeDashMask: "5 2");
            // InternalApply reads Shapes.First() as the zone, so this rule must be the first shape
            // added.
            Shapes.Add(line);
        }


        protected override void Cancel()
        {
            base.Cancel();
            // Detaches the binding and the Loaded handler before dropping the figure, so the
            // figure holds no link back to this view model.
            if (_faceFigure != null)
            {
                BindingOperations.ClearAllBindings(_faceFigure);
                _faceFigure.Loaded -= FaceConstructorFigureOnLoaded;
                _faceFigure = null;
            }
            ShapesFaceSize.Clear();
            FacePluginContainer.Content = null;
        }

        protected override void InternalApply()
        {
            // Any unfinished size edit is dropped, not applied, so its ellipse is removed and
            // editing and saving are unlocked.
            if (IsEditMaxFaceSizeMode)
                CancelEditMaxFace();
            if (IsEditMinFaceSizeMode)
                CancelEditMinFace();

            // A fresh Polygon is built from the first shape's current points, converted to
            // analytics coordinates, and replaces both the cached zone and the detector's Area.
            _polygon = new Polygon
            {
                Points = Shapes.First().Points.Select(GeometryHelper.ToAnalyticsPoint).ToArray()
            };

            Detector.Area = _polygon;
        }

        protected override void ImageSizeOnSizeChanged()
        {
            // With a figure present only its size follows the image; without one, the zone rule is
            // built again.
            if (_faceFigure != null)
            {
                _faceFigure.Width = ImageSize.Width;
                _faceFigure.Height = ImageSize.Height;  
            }
            else
            {
                InitDetectorSettings();
            }
        }

        #endregion
    }
}
