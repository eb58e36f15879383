/*
 * Edits the cross-line detector of an analytics channel, whose lines are drawn as shapes on the
 * shared constructor figure. Detector always reads the CrossLine entry of the channel's detector
 * dictionary. OnParameterInitialized loads the detector's values and lines into _shapes, then
 * InitDetectorSettings turns those lines into ShapeRule objects. InternalApply converts
 * unrestricted, non-polygon shapes back into polylines on the detector. Cross, Trespass, StayTime
 * and Classes are also written to the detector as each property changes, and
 * ShapesOnCollectionChanged keeps the line limit and the last-line deletion lock current.
 */
using ConfigGUI.View.EditChannelModules.Module;
using Config.GUI.Helpers.Wpf;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;

namespace ConfigGUI.ViewModel.EditChannelModules.Module
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using System.Windows.Input;
    using ConfigGUI.Model;
    using RendaTra;

    public sealed class AnalyticsModuleCrossLineViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleCrossLine>
    {
        /// <summary>
        /// Upper bound on lines; once it is reached, IsMaxLineCount becomes true.
        /// </summary>
        private readonly int _maxLineCount = 4;

        private ObservableCollection<ObjectClassType> _availableClasses = null!;
        private ObservableCollection<TrespassType> _trespassTypes = null!;
        private bool _isMaxLineCount;
        private CrossType _cross;
        private TrespassType _trespass;
        private TimeSpan _stayTime;
        private ObjectClassType _classes;
        /// <summary>
        /// Lines as last loaded from or written to the detector; InitDetectorSettings builds shapes
        /// from this list.
        /// </summary>
        private List<Polyline> _shapes = null!;
        private bool _isNeuroTrackingEnabled;

        /// <summary>
        /// Looked up on every read. First throws if the channel has no CrossLine entry, and the
        /// cast expects that entry's value to be CrossLineDetectorSettings.
        /// </summary>
        public override CrossLineDetectorSettings Detector =>
            (CrossLineDetectorSettings)ChannelInfo!.AnalyticsChannel.Analytics.Detectors.First(d =>
                d.Key == AnalyticsDetectorType.CrossLine).Value;

        public ObservableCollection<ObjectClassType> AvailableClasses
        {
            get => _availableClasses;
            set => RaisePropertyChanged(ref _availableClasses, value);
        }
        public ObservableCollection<TrespassType> TrespassTypes
        {
            get => _trespassTypes;
            set => RaisePropertyChanged(ref _trespassTypes, value);
        }
        public bool IsMaxLineCount
        {
            get => _isMaxLineCount;
            set => RaisePropertyChanged(ref _isMaxLineCount, value);
        }
        public CrossType Cross
        {
            get => _cross;
            set => RaisePropertyChanged(ref _cross, value);
        }
        public TrespassType Trespass
        {
            get => _trespass;
            set => RaisePropertyChanged(ref _trespass, value);
        }

        public TimeSpan StayTime
        {
            get => _stayTime;
            set => RaisePropertyChanged(ref _stayTime, value);
        }
        public bool IsNeuroTrackingEnabled
        {
            get => _isNeuroTrackingEnabled;
            set => RaisePropertyChanged(ref _isNeuroTrackingEnabled, value);
        }
        public ObjectClassType Classes
        {
            get => _classes;
            set => RaisePropertyChanged(ref _classes, value);
        }

        public ICommand AddLineCommand { get; }

        public AnalyticsModuleCrossLineViewModel(AnalyticServiceHttp httpService) : base(httpService)
        {
            AddLineCommand = new CommandHandler(AddLine, null);
        }

        protected override void SetMinSize() =>
            Detector.MinObjectSize = GetMinSize();

        protected override void SetMaxSize() =>
            Detector.MaxObjectSize = GetMaxSize();

        /// <summary>
        /// Only shapes that are neither restricted nor polygons count as lines. With four lines
        /// IsMaxLineCount is true. With exactly one line, that line is locked against deletion, and
        /// at two or more every line is deletable again.
        /// </summary>
        protected override void ShapesOnCollectionChanged(object? a, NotifyCollectionChangedEventArgs? __)
        {
            IsMaxLineCount = Shapes.Count(sh => 
                !sh.IsRestricted && !sh.IsPolygon) >= _maxLineCount;
            
            //если только одна линия - у нее не может быть удалена
            if (Shapes.Count(sh => !sh.IsRestricted && !sh.IsPolygon) == 1)
            {
                Shapes.First(sh => !sh.IsRestricted && !sh.IsPolygon).
                    CanBeDeleted = false;
            }
            else
            {
                foreach (var shape in Shapes.Where(sh => !sh.IsRestricted && !sh.IsPolygon))
                {
                    shape.CanBeDeleted = true;
                }
            }
        }

        #region Linear

        private void AddLine()
        {
            if (_constructorFigure == null)
                return;

            // The new line is a centred horizontal segment at y = 0.5. The offset is (1.0 - 0.5) /
            // 2 = 0.25, so the line runs from x = 0.25 to x = 0.75.
            const double cellSize = 0.5;
            const double doubleOffset = (1.0 - cellSize) / 2;
            // The id is one past the last shape's id, or 0 when Shapes is empty.
            int id = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
            var addedShape = new ShapeRule(id, "Линия пересечения", false, false, true,
                new[] { new Point(doubleOffset, cellSize), new Point(doubleOffset + cellSize, cellSize) }, isCorrectSurround: true);
            Shapes.Add(addedShape);
        }

        protected override void ShapesOnRemove(object? sender, NotifyCollectionChangedEventArgs e)
        {
            base.ShapesOnRemove(sender, e);
            // Only the first removed item is taken, and it is removed from Shapes after the base
            // handling.
            ShapeRule deleted = (ShapeRule)e.OldItems![0]!;
         
            Shapes.Remove(deleted);
        }

        protected override void InternalApply()
        {
            if (_constructorFigure == null)
                return;

            // Restricted shapes and polygons are skipped, and each remaining point is converted
            // with GeometryHelper.ToAnalyticsPoint.
            var shapes = Shapes
                .Where(sh => !sh.IsRestricted && !sh.IsPolygon)
                .Select(s =>
                {
                    var points = s.Points.Select(GeometryHelper.ToAnalyticsPoint);
                    return new Polyline
                    {
                        Points = [.. points]
                    };
                })
                .ToList();
            // _shapes is replaced so it matches what the detector now holds.
            _shapes = [.. shapes];
            Detector.Lines = _shapes.ToArray();
            Detector.Cross = Cross;
            Detector.Trespass = Trespass;
            Detector.StayTime = StayTime;
        }

        protected override void InitDetectorSettings()
        {
            // Shape ids start at 0 and follow the order of _shapes.
            int id = 0;
            foreach (var shape in _shapes)
            {
                var points = new List<Point>();
                foreach (var pointF in shape.Points)
                {
                    // Coordinates are narrowed to float before being widened back to double for
                    // the WPF point.
                    float tempX = (float)pointF.X;
                    float tempY = (float)pointF.Y;
                    points.Add(new Point(tempX, tempY));
                }

                var shapeRule = new ShapeRule(id, "Линия пересечения", false, false, true, [.. points], isCorrectSurround: true);
                Shapes.Add(shapeRule);

                id++;
            }
        }

        protected override void OnParameterInitialized()
        {
            base.OnParameterInitialized();
            IsNeuroTrackingEnabled = ChannelInfo!.AnalyticsChannel.Analytics.Analyse.NeuroTracking;
            // Classes takes the detector's value only when neuro tracking is on; otherwise it is
            // set to Unclassified.
            Classes = IsNeuroTrackingEnabled ? Detector.Classes : ObjectClassType.Unclassified;
            TrespassTypes = new(Enum.GetValues<TrespassType>());
            AvailableClasses = new(KnowObjectClassType.KnowObjectClassTypes);
            // _shapes has to be filled before InitDetectorSettings, which runs last and builds the
            // line shapes from it.
            _shapes = [.. Detector.Lines];
            OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);
            Cross = Detector.Cross;
            Trespass = Detector.Trespass;
            StayTime = Detector.StayTime;
            InitDetectorSettings();
        }

        protected override void OnPropertyChanged(string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // These four settings reach the detector as soon as they change, without waiting for
            // InternalApply.
            switch (propertyName)
            {
                case nameof(Cross):
                    Detector.Cross = Cross;
                    break;
                case nameof(Trespass):
                    Detector.Trespass = Trespass;
                    break;
                case nameof(StayTime):
                    Detector.StayTime = StayTime;
                    break;
                case nameof(Classes):
                    Detector.Classes = Classes;
                    break;
                    
            }
        }

        #endregion
    }
}
