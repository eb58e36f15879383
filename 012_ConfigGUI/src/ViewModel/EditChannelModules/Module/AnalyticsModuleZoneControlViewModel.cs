/*
 * Edits the zone-control detector of a channel's analytics: the analysis polygon, the minimum and
 * maximum face and human sizes, the start and work times, the face/human control switches and the
 * start-object presets. Each size edit has three steps. A Set* command adds a temporary shape,
 * locks the other shapes and disables saving. An Apply* command reads the drawn shape back into
 * the properties and the Detector. A Cancel* command removes the temporary shape and unlocks
 * everything. Face sizes are drawn as ellipses on a separate FaceEllipse control fed by
 * ShapesFaceSize, while human sizes and the zone live in the base class's Shapes and
 * _constructorFigure. The OnPropertyChanged override copies most scalar properties into the
 * Detector as they change, so OnParameterInitialized must run before those setters are used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Serialization;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Resources.Controls;
using ConfigGUI.Utils;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using Point = System.Windows.Point;

namespace ConfigGUI.ViewModel.EditChannelModules.Module
{
    public sealed class AnalyticsModuleZoneControlViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleZoneControl>
    {
        private bool _controlHuman;
        private TimeSpan _startTime;
        private bool _canEditSizes;
        private bool _isEditMinFaceSize;
        private bool _isEditMaxFaceSize;
        private bool _isEditMinHumanSize;
        private bool _isEditMaxHumanSize;
        private float _minFaceSize;
        private float _maxFaceSize;
        private double _minHumanSizeWidth;
        private double _maxHumanSizeWidth;
        private double _minHumanSizeHeight;
        private double _maxHumanSizeHeight;
        private bool _controlObject;
        private string _minStartSizeHeader;
        private string _maxStartSizeHeader;
        private string _minStartSizeTooltip;
        private string _maxStartSizeTooltip;
        /// <summary>
        /// Created in OnParameterInitialized and set to null in DisposeConstructorFigure, so the
        /// face-size commands depend on that order.
        /// </summary>
        private FaceEllipse _faceFigure;
        private bool _controlFace;
        private int _startTimeSeconds;
        private int _workTimeMinutes;
        private TimeSpan _workTime;
        private StartObject _startObject;
        private int _startControlTime;

        /// <summary>
        /// These headers and tooltips are swapped as a set between the object texts and the LPR
        /// texts, both in OnParameterInitialized and in OnStartObjectChange.
        /// </summary>
        private const string MinObjectHeader = "Минимальный размер объекта";
        private const string MaxObjectHeader = "Максимальный размер объекта";
        private const string MinLprHeader = "Минимальный размер номера";
        private const string MaxLprHeader = "Максимальный размер номера";
        private const string MinObjectToolTip = "Задать минимальный размер объекта";
        private const string MaxObjectToolTip = "Задать максимальный размер объекта";
        private const string MinLprToolTip = "Задать минимальный размер номера";
        private const string MaxLprToolTip = "Задать максимальный размер номера";

        /// <summary>
        /// Необходимо для отображения констуктора контроля фигурами для лиц
        /// </summary>
        private ContentControl FacesModulesContainer => AnalyticsModuleCommonViewModel.FacesModulesContainer;

        /// <summary>
        /// Looks up the ZoneControl entry in the channel's detector dictionary on every access.
        /// First throws if the channel has no such detector, and the cast throws if the entry is of
        /// another settings type.
        /// </summary>
        public override ZoneControlDetectorSettings Detector => (ZoneControlDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.ZoneControl).Value;

        public ICommand EditMaxFaceSizeCommand { get; }

        public ICommand EditMinFaceSizeCommand { get; }   

        public ICommand CancelEditMinFaceSizeCommand { get; }

        public ICommand ApplyEditMinFaceSizeCommand { get; }

        public ICommand CancelEditMaxFaceSizeCommand { get; }

        public ICommand ApplyEditMaxFaceSizeCommand { get; }

        public ICommand EditMaxHumanSizeCommand { get; }

        public ICommand EditMinHumanSizeCommand { get; }

        public ICommand CancelEditMinHumanSizeCommand { get; }

        public ICommand ApplyEditMinHumanSizeCommand { get; }

        public ICommand CancelEditMaxHumanSizeCommand { get; }

        public ICommand ApplyEditMaxHumanSizeCommand { get; }

        /// <summary>
        /// Holds the temporary face-size ellipse, or nothing. FaceFigureOnLoaded binds it one way
        /// to the FaceEllipse control, so adding to or removing from it is what shows or hides the
        /// ellipse.
        /// </summary>
        public ObservableCollection<ShapeRule> ShapesFaceSize { get; set; } = new ObservableCollection<ShapeRule>();

        public bool ControlFace
        {
            get => _controlFace;
            set => RaisePropertyChanged(ref _controlFace, value);
        }

        public bool ControlHuman
        {
            get => _controlHuman;
            set => RaisePropertyChanged(ref _controlHuman, value);
        }

        /// <summary>
        /// Bounds for StartTimeSeconds, which OnParameterInitialized clamps to the range 2 to 300
        /// seconds.
        /// </summary>
        public TimeSpan MinStartTime { get; } = TimeSpan.FromSeconds(2);

        public TimeSpan MaxStartTime { get; } = TimeSpan.FromSeconds(300);

        public TimeSpan StartTime
        {
            get => _startTime;
            set => RaisePropertyChanged(ref _startTime, value);
        }

        /// <summary>
        /// Bounds for WorkTimeMinutes, which OnParameterInitialized clamps to the range 1 to 20
        /// minutes.
        /// </summary>
        public TimeSpan MinWorkTime { get; } = TimeSpan.FromMinutes(1);

        public TimeSpan MaxWorkTime { get; } = TimeSpan.FromMinutes(20);

        public TimeSpan WorkTime
        {
            get => _workTime;
            set => RaisePropertyChanged(ref _workTime, value);
        }

        public bool ControlObject
        {
            get => _controlObject;
            set => RaisePropertyChanged(ref _controlObject, value);
        }

        /// <summary>
        /// True only while none of the six size-edit modes (face, human and the base object sizes,
        /// each min and max) is active. Only RaiseCanEditSize writes it.
        /// </summary>
        public bool CanEditSizes
        {
            get => _canEditSizes;
            private set => RaisePropertyChanged(ref _canEditSizes, value);
        }

        /// <summary>
        /// Each of the four IsEdit*Size setters calls RaiseCanEditSize, so CanEditSizes follows
        /// every switch into or out of an edit mode.
        /// </summary>
        public bool IsEditMinFaceSize
        {
            get => _isEditMinFaceSize;
            private set
            {
                RaisePropertyChanged(ref _isEditMinFaceSize, value);
                RaiseCanEditSize();
            }
        }

        public bool IsEditMaxFaceSize
        {
            get => _isEditMaxFaceSize;
            private set
            {
                RaisePropertyChanged(ref _isEditMaxFaceSize, value);
                RaiseCanEditSize();
            }
        }

        public bool IsEditMinHumanSize
        {
            get => _isEditMinHumanSize;
            private set
            {
                RaisePropertyChanged(ref _isEditMinHumanSize, value);
                RaiseCanEditSize();
            }
        }

        public bool IsEditMaxHumanSize
        {
            get => _isEditMaxHumanSize;
            private set
            {
                RaisePropertyChanged(ref _isEditMaxHumanSize, value);
                RaiseCanEditSize();
            }
        }

        /// <summary>
        /// Face sizes are single relative values, since the detector stores them as square sizes
        /// with equal width and height, and OnParameterInitialized reads only the Height back.
        /// </summary>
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

        /// <summary>
        /// Human sizes keep width and height apart. When both are zero, SetMin/MaxHumanSize replace
        /// them with a default square before drawing.
        /// </summary>
        public double MinHumanSizeWidth
        {
            get => _minHumanSizeWidth;
            set => RaisePropertyChanged(ref _minHumanSizeWidth, value);
        }

        public double MinHumanSizeHeight
        {
            get => _minHumanSizeHeight;
            set => RaisePropertyChanged(ref _minHumanSizeHeight, value);
        }

        public double MaxHumanSizeHeight
        {
            get => _maxHumanSizeHeight;
            set => RaisePropertyChanged(ref _maxHumanSizeHeight, value);
        }

        public double MaxHumanSizeWidth
        {
            get => _maxHumanSizeWidth;
            set => RaisePropertyChanged(ref _maxHumanSizeWidth, value);
        }

        /// <summary>
        /// Whole-second and whole-minute mirrors of StartTime and WorkTime. OnPropertyChanged turns
        /// them into TimeSpans, which then flow into the Detector.
        /// </summary>
        public int StartTimeSeconds
        {
            get => _startTimeSeconds;
            set => RaisePropertyChanged(ref _startTimeSeconds, value);
        }

        public int WorkTimeMinutes
        {
            get => _workTimeMinutes;
            set => RaisePropertyChanged(ref _workTimeMinutes, value);
        }

        /// <summary>
        /// OnPropertyChanged reacts to a change here by updating ControlObject. It writes the
        /// Detector and applies the size presets only when the value differs from
        /// Detector.StartObject.
        /// </summary>
        public StartObject StartObject
        {
            get => _startObject;
            set => RaisePropertyChanged(ref _startObject, value);
        }

        public int StartControlTime
        {
            get => _startControlTime;
            set => RaisePropertyChanged(ref _startControlTime, value);
        }

        public string MinStartSizeHeader
        {
            get => _minStartSizeHeader;
            set => RaisePropertyChanged(ref _minStartSizeHeader, value);
        }

        public string MaxStartSizeHeader
        {
            get => _maxStartSizeHeader;
            set => RaisePropertyChanged(ref _maxStartSizeHeader, value);
        }

        public string MinStartSizeTooltip
        {
            get => _minStartSizeTooltip;
            set => RaisePropertyChanged(ref _minStartSizeTooltip, value);
        }

        public string MaxStartSizeTooltip
        {
            get => _maxStartSizeTooltip;
            set => RaisePropertyChanged(ref _maxStartSizeTooltip, value);
        }

        public ICommand SetControlHumanCommand { get; }

        public ICommand SetControlFaceCommand { get; }

        public AnalyticsModuleZoneControlViewModel(AnalyticServiceHttp httpService) : base(httpService)
        {
            EditMaxFaceSizeCommand = new CommandHandler(SetMaxFaceSize);
            EditMinFaceSizeCommand = new CommandHandler(SetMinFaceSize);
            CancelEditMinFaceSizeCommand = new CommandHandler(CancelEditMinFaceSize);
            CancelEditMaxFaceSizeCommand = new CommandHandler(CancelEditMaxFaceSize);
            ApplyEditMinFaceSizeCommand = new CommandHandler(ApplyEditMinFaceSize);
            ApplyEditMaxFaceSizeCommand = new CommandHandler(ApplyEditMaxFaceSize);
            EditMaxHumanSizeCommand = new CommandHandler(SetMaxHumanSize);
            EditMinHumanSizeCommand = new CommandHandler(SetMinHumanSize);
            CancelEditMinHumanSizeCommand = new CommandHandler(CancelEditMinHumanSize);
            CancelEditMaxHumanSizeCommand = new CommandHandler(CancelEditMaxHumanSize);
            ApplyEditMinHumanSizeCommand = new CommandHandler(ApplyEditMinHumanSize);
            ApplyEditMaxHumanSizeCommand = new CommandHandler(ApplyEditMaxHumanSize);

            SetControlFaceCommand = new CommandHandler(SetControlFace);
            SetControlHumanCommand = new CommandHandler(SetControlHuman);

            // Sets the initial CanEditSizes from the flags, which all start false, so sizes are
            // editable right after construction.
            RaiseCanEditSize();
        }

        /// <summary>
        /// Keeps at least one of face and human control on. When human is the only one enabled, the
        /// toggle is refused and only a change notification is raised, so a bound control that
        /// already flipped reads the unchanged true value back. In every other case the flag is
        /// toggled.
        /// </summary>
        private void SetControlHuman()
        {
            if (ControlHuman && !ControlFace)
                OnPropertyChanged(nameof(ControlHuman));
            else
                ControlHuman = !ControlHuman;
        }

        /// <summary>
        /// Mirror of SetControlHuman: clearing face control is refused while it is the only enabled
        /// switch.
        /// </summary>
        private void SetControlFace()
        {
            if (!ControlHuman && ControlFace)
                OnPropertyChanged(nameof(ControlFace));
            else
                ControlFace = !ControlFace;
        }

        /// <summary>
        /// Adds the analysis-zone polygon to Shapes from the stored zone points. When the zone has
        /// two points or fewer, a centred square of half the frame is used instead: with width and
        /// height 0.5 and start 0.25, its corners run from (0.25, 0.25) to (0.75, 0.75) in relative
        /// coordinates.
        /// </summary>
        protected override void InitDetectorSettings()
        {
            var width = 0.5f;
            var height = 0.5f;

            var startX = width / 2;
            var startY = height / 2;
            var points = Detector.Zone.Points.Count > 2
                ? Detector.Zone.Points.Select(x => new Point(x.X, x.Y)).ToArray()
                : new[]
                {
                    new Point(startX, startY),
                    new Point(width + startX, startY),
                    new Point(width + startX, height + startY),
                    new Point(startX, height + startY)
                };

            // The new ID is one more than the last shape's ID, or 0 for an empty list. The same
            // scheme is used for the human-size rectangles.
            var newId = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
            ShapeRule mView = new ShapeRule(
                newId,
                "Зона анализа",
                true,
                false,
                false,
                points,
                true,
                8,
                3,
                false,
                null,
                null,
                "5 2");

            Shapes.Add(mView);
        }

        /// <summary>
        /// Saves the zone and then ends any size edit still open. The zone is found as the polygon
        /// that is neither restricted nor deletable, and First throws if there is none.
        /// </summary>
        protected override void InternalApply()
        {
            var zone = _constructorFigure.Shapes.First(sh =>
                sh.IsPolygon && !sh.IsRestricted && !sh.CanBeDeleted);

            // Points go back to the detector as single-precision PointF values, so the double
            // coordinates lose precision here.
            Detector.Zone.Points = zone.Points.Select(x => new PointF((float)x.X, (float)x.Y)).ToList();

            // The Cancel calls remove the temporary size shapes and restore editability and the
            // save button. Sizes that were being drawn but not applied are therefore discarded,
            // not saved.
            if (IsEditMaxFaceSize)
            {
                CancelEditMaxFaceSize();
            }

            if (IsEditMinFaceSize)
            {
                CancelEditMinFaceSize();
            }

            if (IsEditMaxHumanSize)
            {
                CancelEditMaxHumanSize();
            }

            if (IsEditMinHumanSize)
            {
                CancelEditMinHumanSize();
            }
        }

        /// <summary>
        /// Overrides of the base hooks that store the base class's current object (start) sizes
        /// into the detector. OnStartObjectChange calls both after loading a preset.
        /// </summary>
        protected override void SetMinSize()
        {
            Detector.MinStartSize = GetMinSize();
        }

        protected override void SetMaxSize()
        {
            Detector.MaxStartSize = GetMaxSize();
        }

        protected override void RaiseCanEditSize()
        {
            // The last two flags are the base class's object-size edit modes, so face, human and
            // object editing exclude each other through this one property.
            CanEditSizes = !IsEditMinFaceSize && !IsEditMaxFaceSize && !IsEditMinHumanSize && !IsEditMaxHumanSize &&
                           !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode;
        }

        /// <summary>
        /// Ends a maximum face edit. It finds the temporary shape among the face control's shapes
        /// with the same predicate used for the zone, except that it must be restricted. First
        /// throws when no such shape exists, which happens if called without an edit open.
        /// </summary>
        private void CancelEditMaxFaceSize()
        {
            IsEditMaxFaceSize = false;
            SaveSettingsProvider.IsSaveBtnEnabled = true;

            var sh = _faceFigure.Shapes.First(sh =>
                sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

            ShapesFaceSize.Remove(sh);

            // Sets every shape in Shapes editable again, undoing the lock applied when the edit
            // began.
            foreach (var shape in Shapes)
            {
                shape.IsEditable = true;
            }
        }

        private void CancelEditMinFaceSize()
        {
            IsEditMinFaceSize = false;
            SaveSettingsProvider.IsSaveBtnEnabled = true;

            var sh = _faceFigure.Shapes.First(sh =>
                sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

            ShapesFaceSize.Remove(sh);

            foreach (var shape in Shapes)
            {
                shape.IsEditable = true;
            }
        }

        /// <summary>
        /// Starts a maximum face edit. It disables saving, locks the other shapes and adds an
        /// ellipse given by its centre and one point on its edge.
        /// </summary>
        private void SetMaxFaceSize()
        {
            IsEditMaxFaceSize = true;
            SaveSettingsProvider.IsSaveBtnEnabled = false;

            // Both branches give 0.5 - size/2, so the second point sits half the size above the
            // centre. For example, MaxFaceSize 0.3 gives y = 0.35 and a radius of 0.15, and 0.8
            // gives y = 0.1.
            var y = MaxFaceSize > 0.5 ? (1 - MaxFaceSize) / 2 : 0.5f - MaxFaceSize / 2;

            ShapeRule shapeMax = new ShapeRule(
                0,
                "Максимальный размер лица",
                true,
                true,
                false,
                new[]
                {
                    new Point(0.5, 0.5),
                    new Point(0.5, y)
                },
                false,
                int.MaxValue,
                3,
                false,
                null,
                null,
                "5 2")
            {
                IsEllipse = true
            };

            foreach (var shape in Shapes)
            {
                shape.IsEditable = false;
            }
            // ZIndex 100 draws the ellipse above the other shapes.
            shapeMax.ZIndex = 100;

            ShapesFaceSize.Add(shapeMax);
        }

        /// <summary>
        /// Same as SetMaxFaceSize, but the ellipse is built from MinFaceSize and gets ID 1 instead
        /// of 0.
        /// </summary>
        private void SetMinFaceSize()
        {
            IsEditMinFaceSize = true;
            SaveSettingsProvider.IsSaveBtnEnabled = false;

            var y = MinFaceSize > 0.5 ? (1 - MinFaceSize) / 2 : 0.5f - MinFaceSize / 2;

            ShapeRule shapeMin = new ShapeRule(
                1,
                "Минимальный размер лица",
                true,
                true,
                false,
                new[]
                {
                    new Point(0.5, 0.5),
                    new Point(0.5, y)
                },
                false,
                int.MaxValue,
                3,
                false,
                null,
                null,
                "5 2")
            {
                IsEllipse = true
            };

            foreach (var shape in Shapes)
            {
                shape.IsEditable = false;
            }
            shapeMin.ZIndex = 100;

            ShapesFaceSize.Add(shapeMin);
        }

        /// <summary>
        /// Изменение ограничивающего прямоугольника для определения максимального распознаваемого лица.
        /// Т.к. данное значение связано со значением диаметра фигуры, то исходим из работы с диаметром фигуры
        /// </summary>
        private void ApplyEditMaxFaceSize()
        {
            var relativeSize = GetRelativeSize(); // высчитываем диаметр фигуры

            // The new maximum wins: a minimum above it is lowered to match. Both sizes are then
            // written as squares, so the detector always gets a consistent pair.
            MaxFaceSize = relativeSize;

            if (MinFaceSize > MaxFaceSize)
                MinFaceSize = MaxFaceSize;

            Detector.MinFaceSize = GeometryHelper.ToAnalyticsSize(MinFaceSize, MinFaceSize);
            Detector.MaxFaceSize = GeometryHelper.ToAnalyticsSize(MaxFaceSize, MaxFaceSize);

            // Removes the ellipse and leaves edit mode only after the values are stored.
            // GetRelativeSize needs the ellipse to still be present.
            CancelEditMaxFaceSize();
        }

        /// <summary>
        /// Stores a new minimum face size and clamps it to the current maximum. With MaxFaceSize
        /// 0.4, a drawn minimum of 0.5 is saved as 0.4.
        /// </summary>
        private void ApplyEditMinFaceSize()
        {
            var relativeSize = GetRelativeSize();

            MinFaceSize = relativeSize;

            if (MinFaceSize > MaxFaceSize)
                MinFaceSize = MaxFaceSize;

            Detector.MinFaceSize = GeometryHelper.ToAnalyticsSize(MinFaceSize, MinFaceSize);
            Detector.MaxFaceSize = GeometryHelper.ToAnalyticsSize(MaxFaceSize, MaxFaceSize);

            CancelEditMinFaceSize();
        }

        /// <summary>
        /// Отмена редактирования максимального распознаваемого размера человека.
        /// При отменен необходимо удалить из списка фигур максимальный размер человека
        /// </summary>
        private void CancelEditMaxHumanSize()
        {
            IsEditMaxHumanSize = false;
            SaveSettingsProvider.IsSaveBtnEnabled = true;

            // FirstOrDefault with a null check lets this run when no temporary rectangle exists,
            // as it can from InternalApply. The shape is searched in _constructorFigure.Shapes and
            // removed from Shapes.
            var sh = _constructorFigure.Shapes.FirstOrDefault(sh =>
                sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

            if (sh != null)
            {
                Shapes.Remove(sh);
            }

            foreach (var shape in Shapes)
            {
                shape.IsEditable = true;
            }
        }

        /// <summary>
        /// Отмена редактирования минимального распознаваемого размера человека.
        /// При отменен необходимо удалить из списка фигур минимальный размер человека
        /// </summary>
        private void CancelEditMinHumanSize()
        {
            IsEditMinHumanSize = false;
            SaveSettingsProvider.IsSaveBtnEnabled = true;

            var sh = _constructorFigure.Shapes.FirstOrDefault(sh =>
                sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

            if (sh != null)
            {
                Shapes.Remove(sh);
            }

            foreach (var shape in Shapes)
            {
                shape.IsEditable = true;
            }
        }

        /// <summary>
        /// Starts a maximum human edit with a rectangle centred in the frame. SetSizeEdit receives
        /// the new shape, and then the constructor figure is shown in PluginContainer.
        /// </summary>
        private void SetMaxHumanSize()
        {
            IsEditMaxHumanSize = true;
            SaveSettingsProvider.IsSaveBtnEnabled = false;

            // A zero-by-zero maximum, for example from a detector with no size set, starts as a
            // 0.2 by 0.2 square.
            if (DoubleUtil.IsZero(MaxHumanSizeWidth) && DoubleUtil.IsZero(MaxHumanSizeHeight))
            {
                MaxHumanSizeWidth = 0.2f;
                MaxHumanSizeHeight = 0.2f;
            }

            // Centres the rectangle. For width 0.2 and height 0.2, x = y = 0.4, so the corners
            // span 0.4 to 0.6 on both axes.
            var x = (1 - MaxHumanSizeWidth) / 2;
            var y = (1 - MaxHumanSizeHeight) / 2;

            var newId = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
            ShapeRule mView = new ShapeRule(
                newId,
                "Максимальный размер человека",
                true,
                true,
                false,
                new[]
                {
                    new Point(x, y),
                    new Point(x + MaxHumanSizeWidth, y),
                    new Point(x + MaxHumanSizeWidth, y + MaxHumanSizeHeight),
                    new Point(x, y + MaxHumanSizeHeight)
                },
                false,
                int.MaxValue,
                3,
                false,
                null,
                null,
                "5 2");

            SetSizeEdit(mView);

            PluginContainer.Content = _constructorFigure;
        }

        /// <summary>
        /// Same flow as SetMaxHumanSize, with a default of 0.1 by 0.1. That gives x = y = 0.45 and
        /// a square from 0.45 to 0.55.
        /// </summary>
        private void SetMinHumanSize()
        {
            IsEditMinHumanSize = true;
            SaveSettingsProvider.IsSaveBtnEnabled = false;

            if (DoubleUtil.IsZero(MinHumanSizeWidth) && DoubleUtil.IsZero(MinHumanSizeHeight))
            {
                MinHumanSizeWidth = 0.1f;
                MinHumanSizeHeight = 0.1f;
            }

            var x = (1 - MinHumanSizeWidth) / 2;
            var y = (1 - MinHumanSizeHeight) / 2;

            var newId = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
            ShapeRule mView = new ShapeRule(
                newId,
                "Минимальный размер человека",
                true,
                true,
                false,
                new[]
                {
                    new Point(x, y),
                    new Point(x + MinHumanSizeWidth, y),
                    new Point(x + MinHumanSizeWidth, y + MinHumanSizeHeight),
                    new Point(x, y + MinHumanSizeHeight)
                },
                false,
                int.MaxValue,
                3,
                false,
                null,
                null,
                "5 2");

            SetSizeEdit(mView);

            PluginContainer.Content = _constructorFigure;
        }

        /// <summary>
        /// Reads the drawn rectangle's restricted width and height as the new maximum. UpdateRules
        /// is called on the figure first, as GetRelativeSize does for the face control. First
        /// throws if the restricted shape is missing.
        /// </summary>
        private void ApplyEditMaxHumanSize()
        {
            _constructorFigure.UpdateRules();

            ShapeRule rule = _constructorFigure.Shapes.First(sh =>
                sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

            MaxHumanSizeWidth = (float)rule.GetRestrictedWidth();
            MaxHumanSizeHeight = (float)rule.GetRestrictedHeight();

            // The minimum is clamped to the maximum on each axis separately. A maximum of 0.3 by
            // 0.5 with a minimum of 0.4 by 0.2 leaves the minimum at 0.3 by 0.2.
            MinHumanSizeWidth = Math.Min(MinHumanSizeWidth, MaxHumanSizeWidth);
            MinHumanSizeHeight = Math.Min(MinHumanSizeHeight, MaxHumanSizeHeight);

            Detector.MaxHumanSize = GeometryHelper.ToAnalyticsSize(MaxHumanSizeWidth, MaxHumanSizeHeight);
            Detector.MinHumanSize = GeometryHelper.ToAnalyticsSize(MinHumanSizeWidth, MinHumanSizeHeight);

            // The rectangle is removed only after its values are read and both sizes are written
            // to the Detector.
            CancelEditMaxHumanSize();
        }

        /// <summary>
        /// Mirror of ApplyEditMaxHumanSize for the minimum. The drawn size is clamped per axis to
        /// the existing maximum, and the maximum itself is not changed.
        /// </summary>
        private void ApplyEditMinHumanSize()
        {
            _constructorFigure.UpdateRules();

            ShapeRule rule = _constructorFigure.Shapes.First(sh =>
                sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);

            MinHumanSizeWidth = (float)rule.GetRestrictedWidth();
            MinHumanSizeHeight = (float)rule.GetRestrictedHeight();

            MinHumanSizeWidth = Math.Min(MinHumanSizeWidth, MaxHumanSizeWidth);
            MinHumanSizeHeight = Math.Min(MinHumanSizeHeight, MaxHumanSizeHeight);

            Detector.MaxHumanSize = GeometryHelper.ToAnalyticsSize(MaxHumanSizeWidth, MaxHumanSizeHeight);
            Detector.MinHumanSize = GeometryHelper.ToAnalyticsSize(MinHumanSizeWidth, MinHumanSizeHeight);

            CancelEditMinHumanSize();
        }

        /// <summary>
        /// Binds the FaceEllipse's Shapes property one way to ShapesFaceSize once the control has
        /// loaded. From then on, the Set and Cancel face commands show or hide the ellipse only by
        /// changing that collection.
        /// </summary>
        private void FaceFigureOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var binding = new Binding
            {
                Mode = BindingMode.OneWay,
                Source = this,
                Path = new PropertyPath(nameof(ShapesFaceSize)),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(_faceFigure, FaceEllipse.ShapesProperty, binding);
        }

        /// <summary>
        /// Handles only the first removed item of the change. Any other items in OldItems stay in
        /// Shapes.
        /// </summary>
        protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
        {
            var item = (ShapeRule)e.OldItems[0];
            Shapes.Remove(item);
        }

        /// <summary>
        /// Loads all editor state from the Detector. The base initialisation and the object sizes
        /// come first, then the face and human sizes, times, switches and start object, then the
        /// face control, and last the zone shape.
        /// </summary>
        protected override void OnParameterInitialized()
        {
            base.OnParameterInitialized();

            //установка параметра минимального и максимального размера объекта
            OnParameterObjectInitialized(Detector.MinStartSize, Detector.MaxStartSize);

            MinFaceSize = Detector.MinFaceSize.Height;
            MaxFaceSize = Detector.MaxFaceSize.Height;

            MinHumanSizeHeight = Detector.MinHumanSize.Height;
            MinHumanSizeWidth = Detector.MinHumanSize.Width;
            MaxHumanSizeHeight = Detector.MaxHumanSize.Height;
            MaxHumanSizeWidth = Detector.MaxHumanSize.Width;

            // Clamps the stored times into the allowed ranges. A start time of 1 s becomes 2 s and
            // 400 s becomes 300 s, and a work time of 30 minutes becomes 20. Through
            // OnPropertyChanged the clamped values also end up in the Detector.
            StartTimeSeconds = Math.Max(Math.Min((int)MaxStartTime.TotalSeconds, (int)Detector.StartTime.TotalSeconds), (int)MinStartTime.TotalSeconds);
            WorkTimeMinutes = Math.Max(Math.Min((int)MaxWorkTime.TotalMinutes, (int)Detector.WorkTime.TotalMinutes), (int)MinWorkTime.TotalMinutes);

            ControlHuman = Detector.ControlHuman;
            ControlFace = Detector.ControlFace;

            ControlObject = StartObject != 0;// 1 - object, 2 - lpr
            // The value comes from the Detector, so in OnPropertyChanged it equals
            // Detector.StartObject. The early return there then keeps the stored object sizes
            // instead of applying a preset.
            StartObject = Detector.StartObject;
            StartControlTime = (int)Detector.StartControlTime.TotalSeconds;

            // Picks the LPR or object header and tooltip texts to match the loaded start object.
            // Only LPR uses the plate texts.
            if (StartObject == StartObject.LPR)
            {
                MinStartSizeHeader = MinLprHeader;
                MaxStartSizeHeader = MaxLprHeader;
                MinStartSizeTooltip = MinLprToolTip;
                MaxStartSizeTooltip = MaxLprToolTip;
            }
            else
            {
                MinStartSizeHeader = MinObjectHeader;
                MaxStartSizeHeader = MaxObjectHeader;
                MinStartSizeTooltip = MinObjectToolTip;
                MaxStartSizeTooltip = MaxObjectToolTip;
            }

            // Sized to the image, with a fallback of 256 for a dimension that is zero or less, for
            // example before the image size is known.
            _faceFigure = new FaceEllipse()
            {
                Width = this.ImageSize.Width > 0 ? this.ImageSize.Width : 256,
                Height = this.ImageSize.Height > 0 ? this.ImageSize.Height : 256,
            };

            // The shape binding is attached in the Loaded handler, so ShapesFaceSize becomes
            // visible only after the control loads inside FacesModulesContainer.
            _faceFigure.Loaded += FaceFigureOnLoaded;

            //констурктор фигурами для лиц
            FacesModulesContainer.Content = _faceFigure;

            // Adds the zone polygon last, after all values are loaded.
            InitDetectorSettings();
        }

        /// <summary>
        /// Refreshes the face control and measures its first shape from its first two points, which
        /// SetMin/MaxFaceSize build as centre and edge point. It depends on the temporary ellipse
        /// being the only entry, or the first one.
        /// </summary>
        private float GetRelativeSize()
        {
            _faceFigure.UpdateRules();
            var rule = _faceFigure.Shapes[0];

            return GeometryHelper.GetRelativeSize(rule.Points[0], rule.Points[1]);
        }

        /// <summary>
        /// Runs the base disposal first. Any exception from tearing down the face control is caught
        /// and discarded, so Dispose returns normally.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            try
            {
                DisposeConstructorFigure();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Detaches the face control: it clears its bindings, unhooks the Loaded handler, drops the
        /// reference, empties ShapesFaceSize and removes the control from its container. The
        /// face-size commands cannot run after this, because _faceFigure is null.
        /// </summary>
        private void DisposeConstructorFigure()
        {
            if (_faceFigure != null)
            {
                BindingOperations.ClearAllBindings(_faceFigure);
                _faceFigure.Loaded -= FaceFigureOnLoaded;
                _faceFigure = null;
            }

            ShapesFaceSize.Clear();
            FacesModulesContainer.Content = null;
        }

        /// <summary>
        /// Passes property changes on to the Detector after the base notification. Seconds and
        /// minutes are first converted to TimeSpans, and each TimeSpan property then raises its own
        /// change, which writes the Detector. For example, WorkTimeMinutes 5 gives a WorkTime of
        /// 00:05:00.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(StartTimeSeconds))
            {
                StartTime = TimeSpan.FromSeconds(StartTimeSeconds);
            }
            else if (propertyName == nameof(StartTime))
            {
                Detector.StartTime = StartTime;
            }
            else if (propertyName == nameof(WorkTimeMinutes))
            {
                WorkTime = TimeSpan.FromMinutes(WorkTimeMinutes);
            }
            else if (propertyName == nameof(WorkTime))
            {
                Detector.WorkTime = WorkTime;
            }
            else if (propertyName == nameof(ControlHuman))
            {
                Detector.ControlHuman = ControlHuman;
            }
            else if (propertyName == nameof(ControlFace))
            {
                Detector.ControlFace = ControlFace;
            }
            else if (propertyName == nameof(StartObject))
            {
                ControlObject = StartObject != 0;// 1 - object, 2 - lpr
                // Prevents setting the same start object again from resetting the object sizes to
                // a preset.
                if (Detector.StartObject == StartObject)
                    return;

                Detector.StartObject = StartObject;
                OnStartObjectChange();
            }
            else if (propertyName == nameof(StartControlTime))
                Detector.StartControlTime = TimeSpan.FromSeconds(StartControlTime);
        }

        /// <summary>
        /// Loads the size preset of the new start object into the base class and writes it to the
        /// Detector through SetMinSize and SetMaxSize. Default gives 0 and 0, Motion 0.1 and 0.2,
        /// and LPR 0.04 and 0.08, always as squares. Any other enum value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void OnStartObjectChange()
        {
            switch (StartObject)
            {
                case StartObject.Default:
                    OnParameterObjectInitialized(new SizeF(0, 0), new SizeF(0, 0));
                    MinStartSizeHeader = MinObjectHeader;
                    MaxStartSizeHeader = MaxObjectHeader;
                    MinStartSizeTooltip = MinObjectToolTip;
                    MaxStartSizeTooltip = MaxObjectToolTip;
                    break;
                case StartObject.Motion:
                    OnParameterObjectInitialized(new SizeF(0.1f, 0.1f), new SizeF(0.2f, 0.2f));
                    MinStartSizeHeader = MinObjectHeader;
                    MaxStartSizeHeader = MaxObjectHeader;
                    MinStartSizeTooltip = MinObjectToolTip;
                    MaxStartSizeTooltip = MaxObjectToolTip;
                    break;
                case StartObject.LPR:
                    OnParameterObjectInitialized(new SizeF(0.04f, 0.04f), new SizeF(0.08f, 0.08f));
                    MinStartSizeHeader = MinLprHeader;
                    MaxStartSizeHeader = MaxLprHeader;
                    MinStartSizeTooltip = MinLprToolTip;
                    MaxStartSizeTooltip = MaxLprToolTip;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            SetMinSize();
            SetMaxSize();
        }
    }
}
