/*
 * Edits the RcWeapon detector settings of one channel and shows a shape editor for its size
 * limits. OnParameterInitialized unpacks a (ChannelInfo, ISaveSettingsProvider, ImageSize) tuple,
 * copies the detector's values into bindable properties and puts a ConstructorFigure sized to the
 * image into the shared plugin container. Sensitivity and the event-repeat values are written
 * straight back to the detector from OnPropertyChanged. The min or max size is edited in one mode
 * at a time: Edit adds a centred rectangle to Shapes and disables Save, Apply reads the adjusted
 * rectangle back into the detector, and Cancel removes it and enables Save again. Dispose unhooks
 * every subscription made during initialisation.
 */
using Config.GUI;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.Utils;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;

namespace ConfigGUI.ViewModel
{
    public class AnalyticsModuleRcWeaponViewModel : HttpServiceViewModel<AnalyticsModuleRcWeapon, DataModel>
    {
        private ChannelInfo ChannelInfo { get; set; }

        private ISaveSettingsProvider _saveSettingsProvider;

        /// <summary>
        /// Looked up again on each access. It needs ChannelInfo set first, and it throws if the
        /// channel has no RcWeapon entry or that entry holds a different settings type.
        /// </summary>
        private RcWeaponDetectorSettings Detector => (RcWeaponDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics
            .Detectors.First(d => d.Key == AnalyticsDetectorType.RcWeapon).Value;

        private float _sensitivity;
        public float Sensitivity
        {
            get => _sensitivity;
            set => RaisePropertyChanged(ref _sensitivity, value);
        }

        private bool _isEventRepeat;
        public bool IsEventRepeat
        {
            get => _isEventRepeat;
            set => RaisePropertyChanged(ref _isEventRepeat, value);
        }

        private int _eventRepeatSec;
        public int EventRepeatSec
        {
            get => _eventRepeatSec;
            set => RaisePropertyChanged(ref _eventRepeatSec, value);
        }

        /// <summary>
        /// True while the temporary min-size rectangle is shown. Only one of the two edit modes can
        /// be entered at a time, because each Edit command is disabled while either flag is set.
        /// </summary>
        private bool _isEditMinObjectSizeMode;

        public bool IsEditMinObjectSizeMode
        {
            get => _isEditMinObjectSizeMode;
            set => RaisePropertyChanged(ref _isEditMinObjectSizeMode, value);
        }

        private bool _isEditMaxObjectSizeMode;

        public bool IsEditMaxObjectSizeMode
        {
            get => _isEditMaxObjectSizeMode;
            set => RaisePropertyChanged(ref _isEditMaxObjectSizeMode, value);
        }

        /// <summary>
        /// Bound two-way to the figure's ShapesProperty once the figure has loaded. The edit
        /// methods add the temporary size rectangle here.
        /// </summary>
        public ObservableCollection<ShapeRule> Shapes { get; set; } = new();

        private double _maxObjWidth;

        public double MaxObjWidth
        {
            get => _maxObjWidth;
            set => RaisePropertyChanged(ref _maxObjWidth, value);
        }

        private double _maxObjHeight;

        public double MaxObjHeight
        {
            get => _maxObjHeight;
            set => RaisePropertyChanged(ref _maxObjHeight, value);
        }

        private double _minObjWidth;

        public double MinObjWidth
        {
            get => _minObjWidth;
            set => RaisePropertyChanged(ref _minObjWidth, value);
        }

        private double _minObjHeight;

        public double MinObjHeight
        {
            get => _minObjHeight;
            set => RaisePropertyChanged(ref _minObjHeight, value);
        }

        private ImageSize _imageSize;

        /// <summary>
        /// Non-null only while the analysis-area editor is open. CloseAnalyzeAreaEditor disposes it
        /// and sets it back to null.
        /// </summary>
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

        public AnalyticsModuleRcWeaponViewModel(AnalyticServiceHttp httpService) : base(httpService)
        {
            // The Edit commands and the analysis-area command can run only when neither size edit
            // mode is active. OnPropertyChanged refreshes their CanExecute state when a mode flag
            // changes. Cancel and Apply have no predicate.
            EditMaxObjectSizeCommand =
                new CommandHandler(EditMaxObjectSize, () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);

            EditMinObjectSizeCommand =
                new CommandHandler(EditMinObjectSize, () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);

            CancelEditMinObjectSizeCommand = new CommandHandler(CancelEditMinObjectSize);
            CancelEditMaxObjectSizeCommand = new CommandHandler(CancelEditMaxObjectSize);
            ApplyEditMinObjectSizeCommand = new CommandHandler(ApplyEditMinObjectSize);
            ApplyEditMaxObjectSizeCommand = new CommandHandler(ApplyEditMaxObjectSize);
            EditAnalyzeAreaCommand =
                new CommandHandler(EditAnalyzeAreaHandler, () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
        }

        /// <summary>
        /// The Parameter must be exactly this three-item tuple, or the cast throws. ChannelInfo is
        /// assigned before any Detector read. Each property assignment below also passes through
        /// OnPropertyChanged, which writes the same value back to the detector.
        /// </summary>
        protected override void OnParameterInitialized()
        {
            (ChannelInfo channelInfo, ISaveSettingsProvider saveSettingsProvider, var imageSize) =
                ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;

            ChannelInfo = channelInfo;
            _saveSettingsProvider = saveSettingsProvider;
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

            // An image size that is not known yet (zero or negative) falls back to 256 per side.
            // ImageSizeOnSizeChanged resizes the figure later.
            _constructorFigure = new ConstructorFigure()
                { Width = ImageSize.Width > 0 ? ImageSize.Width : 256, Height = ImageSize.Height > 0 ? ImageSize.Height : 256 };
            _constructorFigure.Loaded += ConstructorFigureOnLoaded;

            // The figure becomes the content of the shared plugin container. The analysis-area
            // editor replaces it there, and CloseAnalyzeAreaEditor puts it back.
            AnalyticsModuleCommonViewModel.PluginContainer.Content = _constructorFigure;
        }

        /// <summary>
        /// A save that happens during a size edit cancels the edit. The temporary rectangle is
        /// dropped without being applied.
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
            // Updates with a zero width or height are ignored, so the figure keeps its last real
            // size.
            if (Math.Abs(_imageSize.Width) < double.Epsilon || Math.Abs(_imageSize.Height) < double.Epsilon)
                return;

            if (_constructorFigure != null)
            {
                _constructorFigure.Width = ImageSize.Width;
                _constructorFigure.Height = ImageSize.Height;
            }
        }

        /// <summary>
        /// The binding is set on Loaded, not in OnParameterInitialized. The figure's collection is
        /// subscribed to after the binding is in place.
        /// </summary>
        private void ConstructorFigureOnLoaded(object sender, RoutedEventArgs e)
        {
            var binding = new Binding
            {
                Mode = BindingMode.TwoWay,
                Source = this,
                Path = new PropertyPath(nameof(Shapes)),
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            BindingOperations.SetBinding(_constructorFigure, ConstructorFigure.ShapesProperty, binding);
            _constructorFigure.Shapes.CollectionChanged += ShapesOnCollectionChanged;
        }

        /// <summary>
        /// Only removals are passed on. The first removed item is also removed from this view
        /// model's Shapes. Adds, replaces, moves and resets are ignored, and an unknown action
        /// value throws.
        /// </summary>
        private void ShapesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    break;
                case NotifyCollectionChangedAction.Remove:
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

        /// <summary>
        /// The base notification runs first. After that, detector fields are written through, and a
        /// change to one edit-mode flag refreshes the other mode's Edit command and the
        /// analysis-area command.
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
        /// Leaves max edit mode and enables Save. It then removes the first figure shape that is a
        /// restricted, non-deletable polygon, which is the shape the Apply methods read. First
        /// throws if no such shape exists.
        /// </summary>
        private void CancelEditMaxObjectSize()
        {
            IsEditMaxObjectSizeMode = false;
            _saveSettingsProvider.IsSaveBtnEnabled = true;
            Shapes.Remove(_constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted));
        }

        /// <summary>
        /// Same steps as CancelEditMaxObjectSize, but for the min edit mode.
        /// </summary>
        private void CancelEditMinObjectSize()
        {
            IsEditMinObjectSizeMode = false;
            _saveSettingsProvider.IsSaveBtnEnabled = true;
            Shapes.Remove(_constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted));
        }

        /// <summary>
        /// Disables Save until the edit is applied or cancelled.
        /// </summary>
        private void EditMaxObjectSize()
        {
            IsEditMaxObjectSizeMode = true;
            _saveSettingsProvider.IsSaveBtnEnabled = false;

            // A zero height is replaced by 0.1 so the rectangle is not flat. A zero width is not
            // adjusted.
            if (Math.Abs(MaxObjHeight) < double.Epsilon)
                MaxObjHeight = 0.1;

            // The rectangle is centred in a frame of size 1. For example, width 0.4 and height 0.2
            // give a left-top corner of (0.3, 0.4) and corners at (0.3,0.4), (0.7,0.4), (0.7,0.6)
            // and (0.3,0.6).
            var leftTopX = (1 - MaxObjWidth) / 2;
            var leftTopY = (1 - MaxObjHeight) / 2;

            // The new ID is the last shape's ID plus one, or 0 when Shapes is empty.
            var id = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;

            var maxObjShape = new ShapeRule(id, "Максимальный размер оружия", true, true, false,
                [
                    new(leftTopX, leftTopY),
                    new(leftTopX + MaxObjWidth, leftTopY),
                    new(leftTopX + MaxObjWidth, leftTopY + MaxObjHeight),
                    new(leftTopX, leftTopY + MaxObjHeight),
                ], false, 4, 4,
                strokeDashMask: "5 2");

            Shapes.Add(maxObjShape);
        }

        private void EditMinObjectSize()
        {
            IsEditMinObjectSizeMode = true;
            _saveSettingsProvider.IsSaveBtnEnabled = false;

            // A zero height becomes 0.05, half of the max default. With width 0.1 and height 0.1
            // the left-top corner is (0.45, 0.45).
            if (Math.Abs(MinObjHeight) < double.Epsilon)
                MinObjHeight = 0.05;

            var leftTopX = (1 - MinObjWidth) / 2;
            var leftTopY = (1 - MinObjHeight) / 2;
            var id = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;

            var minObjShape = new ShapeRule(id, "Минимальный размер оружия", true, true, false,
                    [
                        new(leftTopX, leftTopY),
                        new(leftTopX + MinObjWidth, leftTopY),
                        new(leftTopX + MinObjWidth, leftTopY + MinObjHeight),
                        new(leftTopX, leftTopY + MinObjHeight),
                    ], false, 4, 4, strokeDashMask: "5 2")
                ;

            Shapes.Add(minObjShape);
        }

        /// <summary>
        /// UpdateRules runs on the figure before the edited rule is read back. The rule's
        /// restricted height and width become the new maximum and are sent to the detector.
        /// </summary>
        private void ApplyEditMaxObjectSize()
        {
            _constructorFigure.UpdateRules();
            var rule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
            MaxObjHeight = rule.GetRestrictedHeight();
            MaxObjWidth = rule.GetRestrictedWidth();
            Detector.MaxSize = GeometryHelper.ToAnalyticsSize(MaxObjWidth, MaxObjHeight);


            // Only heights are compared. If the new max height is below the min height, the min
            // takes both max dimensions. For example, min height 0.3 and new max height 0.2 set
            // the min to the max's 0.2 height and its width.
            if (MaxObjHeight < MinObjHeight)
            {
                MinObjHeight = MaxObjHeight;
                MinObjWidth = MaxObjWidth;
                Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);
            }

            // Leaves edit mode, enables Save and removes the temporary rectangle.
            CancelEditMaxObjectSize();
        }

        private void ApplyEditMinObjectSize()
        {
            _constructorFigure.UpdateRules();
            var rule = _constructorFigure.Shapes.First(sh => sh.IsPolygon && sh.IsRestricted && !sh.CanBeDeleted);
            // This mirrors ApplyEditMaxObjectSize. The new minimum is stored, and a min height
            // above the max height raises the max to the min's height and width.
            MinObjHeight = rule.GetRestrictedHeight();
            MinObjWidth = rule.GetRestrictedWidth();
            Detector.MinSize = GeometryHelper.ToAnalyticsSize(MinObjWidth, MinObjHeight);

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
            // The editor opens on the detector's current ROI converted to a mask. Cancel only
            // closes it. Apply converts the returned mask back into the detector's Roi and then
            // closes it.
            AnalyzeAreaEditorViewModel = new AnalyzeAreaEditorViewModel(
                MaskUtils.GetMask(Detector.Roi),
                false,
                _imageSize,
                _saveSettingsProvider,
                CloseAnalyzeAreaEditor,
                (processMask) =>
                {
                    Detector.Roi = MaskUtils.Create(processMask);
                    CloseAnalyzeAreaEditor();
                });
        }

        /// <summary>
        /// Safe to call when no editor is open. It always restores the figure as the container
        /// content, and during Dispose the figure is still set at that point.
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
        private AnalyzeAreaEditorViewModel _analyzeAreaEditorViewModel;
        /// <summary>
        /// Created in OnParameterInitialized and set to null in Dispose.
        /// </summary>
        private ConstructorFigure _constructorFigure;

        public override void Dispose()
        {
            // The flag makes repeated calls do nothing.
            if (_isDisposed) return;
            _isDisposed = true;

            // The order matters. The editor is closed and pending edits are cancelled while the
            // figure still exists, because the cancel methods search its Shapes. The figure's
            // bindings and handlers are cleared next, and then the shared container and external
            // events. Any exception ends the remaining steps silently.
            try
            {
                base.Dispose();
                CloseAnalyzeAreaEditor();
                if (IsEditMaxObjectSizeMode) CancelEditMaxObjectSize();
                if (IsEditMinObjectSizeMode) CancelEditMinObjectSize();

                if (_constructorFigure != null)
                {
                    BindingOperations.ClearAllBindings(_constructorFigure);
                    _constructorFigure.Loaded -= ConstructorFigureOnLoaded;
                    if (_constructorFigure.Shapes != null) _constructorFigure.Shapes.CollectionChanged -= ShapesOnCollectionChanged;
                    _constructorFigure = null;
                }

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
}
