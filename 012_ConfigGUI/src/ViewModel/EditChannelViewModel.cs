/*
 * Edits one analytics channel: builds a page tree (state, source, analysis modules, automation,
 * channel groups, services), opens the matching child editor when the selected page or module
 * changes, and saves the channel through the HTTP service. OnParameterInitialized must run first;
 * it finds the channel by index, creates the connection manager and video player, wraps the
 * channel in _channelInfo and selects the Source page. Adding or removing a detector edits the
 * detector dictionary and the Analysis node together, and module warnings decide whether saving is
 * allowed. Leaving or closing compares the serialized channel with its original snapshot and asks
 * before saving.
 */
#nullable disable

using System.Collections.ObjectModel;
using ConfigGUI.Model.Analytics;
using ConfigGUI.Model.Analytics.Validators;
using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.Resources.Windows;
using ConfigGUI.Services;
using ConfigGUI.Utils;
using ConfigGUI.View;
using ConfigGUI.View.EditChannelModules;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Helpers.Wpf;
using Enumerable = System.Linq.Enumerable;
using Exception = System.Exception;
using LoudSoundDetectorSettings = TelreRex.Analytics.SDK.LoudSoundDetectorSettings;
using MotionDetectorSettings = TelreRex.Analytics.SDK.MotionDetectorSettings;
using SmokeDetectorSettings = TelreRex.Analytics.SDK.SmokeDetectorSettings;
using SpeedDetectorSettings = TelreRex.Analytics.SDK.SpeedDetectorSettings;
using FaceDetectorSettings = TelreRex.Analytics.SDK.FaceDetectorSettings;
using FaceRecognizerSettings = TelreRex.Analytics.SDK.FaceRecognizerSettings;
using RcFaceRecognizerSettings = TelreRex.Analytics.SDK.RcFaceRecognizerSettings;
using HeatmapDetectorSettings = TelreRex.Analytics.SDK.HeatmapDetectorSettings;
using CounterDetectorSettings = TelreRex.Analytics.SDK.CounterDetectorSettings;
using RcCounterDetectorSettings = TelreRex.Analytics.SDK.RcCounterDetectorSettings;
using CrossLineDetectorSettings = TelreRex.Analytics.SDK.CrossLineDetectorSettings;
using RcCrossLineDetectorSettings = TelreRex.Analytics.SDK.RcCrossLineDetectorSettings;
using ObjectRemovedDetectorSettings = TelreRex.Analytics.SDK.ObjectRemovedDetectorSettings;
using ObjectLeftDetectorSettings = TelreRex.Analytics.SDK.ObjectLeftDetectorSettings;
using HumanDetectorSettings = TelreRex.Analytics.SDK.HumanDetectorSettings;
using IntrusionDetectorSettings = TelreRex.Analytics.SDK.IntrusionDetectorSettings;
using RcIntrusionDetectorSettings = TelreRex.Analytics.SDK.RcIntrusionDetectorSettings;
using FireDetectorSettings = TelreRex.Analytics.SDK.FireDetectorSettings;
using HiddenFaceDetectorSettings = TelreRex.Analytics.SDK.HiddenFaceDetectorSettings;
using ActivityDetectorSettings = TelreRex.Analytics.SDK.ActivityDetectorSettings;
using LicensePlateRecognitionDetectorSettings = TelreRex.Analytics.SDK.LicensePlateRecognitionDetectorSettings;
using WagonRecognitionDetectorSettings = TelreRex.Analytics.SDK.WagonRecognitionDetectorSettings;
using ObjectDetectorSettings = TelreRex.Analytics.SDK.ObjectDetectorSettings;
using RoomControlDetectorSettings = TelreRex.Analytics.SDK.RoomControlDetectorSettings;
using DeviceControlDetectorSettings = TelreRex.Analytics.SDK.DeviceControlDetectorSettings;
using PersonalControlDetectorSettings = TelreRex.Analytics.SDK.PersonalControlDetectorSettings;
using ZoneControlDetectorSettings = TelreRex.Analytics.SDK.ZoneControlDetectorSettings;
using QRDetectorSettings = TelreRex.Analytics.SDK.QRDetectorSettings;
using SmokingControlDetectorSettings = TelreRex.Analytics.SDK.SmokingControlDetectorSettings;
using RcSmokeDetectorSettings = TelreRex.Analytics.SDK.RcSmokeDetectorSettings;
using RcFireDetectorSettings = TelreRex.Analytics.SDK.RcFireDetectorSettings;
using RcSabotageDetectorSettings = TelreRex.Analytics.SDK.RcSabotageDetectorSettings;
using RcWeaponDetectorSettings = TelreRex.Analytics.SDK.RcWeaponDetectorSettings;
using WeaponDetectorSettings = TelreRex.Analytics.SDK.WeaponDetectorSettings;
using ObjectClassDetectorSettings = TelreRex.Analytics.SDK.ObjectClassDetectorSettings;
using HardhatControlDetectorSettings = TelreRex.Analytics.SDK.HardhatControlDetectorSettings;
using CoverallsControlDetectorSettings = TelreRex.Analytics.SDK.CoverallsControlDetectorSettings;
using VolumeDetectorSettings3D = TelreRex.Analytics.SDK.VolumeDetectorSettings3D;
using PoseDetectorSettings = TelreRex.Analytics.SDK.PoseDetectorSettings;
using GestureDetectorSettings = TelreRex.Analytics.SDK.GestureDetectorSettings;
using ClassCounterDetectorSettings = TelreRex.Analytics.SDK.ClassCounterDetectorSettings;
using LoiteringDetectorSettings = TelreRex.Analytics.SDK.LoiteringDetectorSettings;
using RcLoiteringDetectorSettings = TelreRex.Analytics.SDK.RcLoiteringDetectorSettings;
using RcMotionDetectorSettings = TelreRex.Analytics.SDK.RcMotionDetectorSettings;
using RcShiftDetectorSettings = TelreRex.Analytics.SDK.RcShiftDetectorSettings;
using ClassCounterDetectorSettingsRc = TelreRex.Analytics.SDK.RcClassCounterDetectorSettings;
using ProtectiveEquipmentDetectorSettings = TelreRex.Analytics.SDK.ProtectiveEquipmentDetectorSettings;
using ItemsDetectorSettings = TelreRex.Analytics.SDK.ItemsDetectorSettings;
using RoomControlDetectorSettings3D = TelreRex.Analytics.SDK.RoomControlDetectorSettings3D;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using GongSolutions.Wpf.DragDrop.Utilities;
using JetBrains.Annotations;
using MaterialDesignThemes.Wpf;
using TelreRex;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Codec;
using System;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using TelreRexRealtimeController = ConfigGUI.Model.Video.TelreRexRealtimeController;
using UriExtensions = TelreRex.Analytics.Core.UriExtensions;
using ColorCoveralls = TelreRex.Analytics.SDK.ColorCoveralls;
using ImageSize = ConfigGUI.ViewModel.EditChannelModules.ImageSize;
using Channel = TelreRex.Analytics.SDK.Channel;
using PostProcessingSettings = ConfigGUI.Model.Data.PostProcessingSettings;

namespace ConfigGUI.ViewModel
{
    /// <summary>
    /// Every child editor receives this instance, cast to ISaveSettingsProvider, inside its
    /// Parameter tuple, and SaveSettings is raised just before the channel is serialized for
    /// comparison or sent to the server. Model, View, ViewContainer, ChildViewModels, IsConnect,
    /// ConnectError, _httpService and UpdateAnalyticsChannelAsync are not declared in this
    /// non-partial class, so they come from the base class; the navigation and save paths below
    /// rely on them.
    /// </summary>
    public sealed class EditChannelViewModel : HttpServiceViewModel<EditChannel, DataModel>, ISaveSettingsProvider
    {
        /// <summary>
        /// Raised only through OnSaveSettings, from MainWindowOnClosing, SaveChangesAsync and Back,
        /// each time before the channel state is read, so any subscriber that writes into the
        /// channel model runs before the serialized comparison or the server call.
        /// </summary>
        public event EventHandler SaveSettings;
        /// <summary>
        /// Created in OnParameterInitialized from the server's API version, passed to the
        /// VideoPlayerViewModel constructor and to the source editor's parameter tuple, and
        /// disposed in Dispose. It stays null until the parameter is initialized, so Dispose
        /// expects that step to have run.
        /// </summary>
        private ServerConnectManager ServerConnectManager { get; set; }

        /// <summary>
        /// Top-level pages. OnParameterInitialized replaces the whole collection with the state and
        /// source pages; the other pages are added or removed later by type, and each Add helper
        /// first checks whether a page of that type exists, so each AnalyticsAreaType appears at
        /// most once.
        /// </summary>
        public ObservableCollection<MenuTreeItem> MenuItems
        {
            get => _menuItems;
            set => RaisePropertyChanged(ref _menuItems, value);
        }

        /// <summary>
        /// Reset to false on every page or module change in OnPropertyChanged and set back to true
        /// in each page branch. Choosing the Analysis page sets it true and then selects the Common
        /// module, whose branch sets it false again, so while a detector module is shown it stays
        /// false.
        /// </summary>
        public bool IsSaveBtnEnabled { get => _isSaveBtnEnabled; set => RaisePropertyChanged(ref _isSaveBtnEnabled, value); }

        /// <summary>
        /// True for the whole body of Save() and reset in its finally block, so it returns to false
        /// even when validation or the server call fails.
        /// </summary>
        public bool IsSaveProgress { get => _isSaveProgress; set => RaisePropertyChanged(ref _isSaveProgress, value); }

        /// <summary>
        /// Written only by SaveChannel, which copies ConnectError into it when the server call
        /// reports an error. It is cleared at the start of Save and on each page or module change,
        /// so an old error does not outlive navigation.
        /// </summary>
        public string ErrorSaveText { get => _errorSaveText; set => RaisePropertyChanged(ref _errorSaveText, value); }

        /// <summary>
        /// Set by Save(validate) after the server accepted the channel and the original snapshot
        /// was refreshed; cleared together with ErrorSaveText.
        /// </summary>
        public string SuccesSaveText { get => _succesSaveText; set => RaisePropertyChanged(ref _succesSaveText, value); }

        /// <summary>
        /// Stamped by SaveChangesAsync before the save starts, so it records the attempt whether or
        /// not the save succeeds.
        /// </summary>
        public DateTime SaveTime { get => _saveTime; set => RaisePropertyChanged(ref _saveTime, value); }

        /// <summary>
        /// Setting this drives the page branch of OnPropertyChanged, which disposes the current
        /// child editors and opens the newly selected page.
        /// </summary>
        public MenuTreeItem SelectedArea
        {
            get => _selectedArea;
            set
            {
                // With _skipPropertyChanged set, the field is written here first, so the
                // RaisePropertyChanged call further down receives a value equal to the stored one;
                // OnPropertyChanged sets the flag around its nested assignments.
                if (_skipPropertyChanged)
                    _selectedArea = value;

                // While the field is null this path always calls OnPropertyChanged, independent of
                // any comparison inside RaisePropertyChanged; OnParameterInitialized relies on it
                // to open the Source page on the first assignment.
                if (_selectedArea == null)
                {
                    _selectedArea = value;
                    OnPropertyChanged();
                }
                else
                {
                    RaisePropertyChanged(ref _selectedArea, value);
                }
            }
        }

        /// <summary>
        /// Cleared when the Analysis page is opened; nothing else in this class writes it.
        /// </summary>
        public string SaveChangesText { get => _saveChangesText; set => RaisePropertyChanged(ref _saveChangesText, value); }

        /// <summary>
        /// Setting this drives the module branch of OnPropertyChanged, which replaces the child
        /// editor with the one for the chosen detector module.
        /// </summary>
        public MenuModuleTreeItem SelectedModuleTreeItem
        {
            get => _selectedModuleTreeItem;
            set
            {
                if (_skipPropertyChanged)
                    _selectedModuleTreeItem = value;

                // Trace of the page branch setting null with the flag on: the field becomes null,
                // this check then sees null, assigns null again and raises, and the module branch
                // returns at once because the item is null, so no editor opens.
                if (_selectedModuleTreeItem == null)
                {
                    _selectedModuleTreeItem = value;
                    OnPropertyChanged();
                }
                else
                {
                    RaisePropertyChanged(ref _selectedModuleTreeItem, value);
                }
            }
        }

        /// <summary>
        /// Reads and writes the channel model directly, without a backing field. The getter
        /// tolerates a missing _channelInfo and reports false; the setter needs _channelInfo, so it
        /// works only after OnParameterInitialized, which raises this property once the wrapper
        /// exists.
        /// </summary>
        public bool IsChannelEnabled
        {
            get => _channelInfo?.AnalyticsChannel?.IsEnabled == true;
            set
            {
                if (value == _channelInfo.AnalyticsChannel.IsEnabled) return;
                _channelInfo.AnalyticsChannel.IsEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Static and recomputed on each read from ProductionHelper.IsProduction: Collapsed when
        /// that is true, Visible otherwise.
        /// </summary>
        public static Visibility DebugVisibility => ProductionHelper.IsProduction ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Its CanExecute is CanSave; RaiseCanSave makes WPF re-query it after module warnings or
        /// the page set change.
        /// </summary>
        public ICommand SaveChangesCommand { get; }

        public AnalyticsChannel AnalyticsChannel { get; private set; }

        public VideoPlayerViewModel VideoPlayer { get; private set; }

        public ICommand AddModuleCommand { get; }

        public ICommand RemoveModuleCommand { get; }

        public ICommand DefaultEngineCommand { get; }

        public ICommand RandomDemoEngineCommand { get; }

        public ICommand RockChipEngineCommand { get; }

        /// <summary>
        /// Snackbar queue created in the constructor and exposed for binding.
        /// </summary>
        public ISnackbarMessageQueue ContainerMessages { get; }

        /// <summary>
        /// One instance for the view model's lifetime, handed to every child editor in its
        /// Parameter tuple. ActualImageSize_SizeChanged copies the player's size into it, and its
        /// SizeChanged event re-raises this property. It starts at 0 by 0.
        /// </summary>
        public ImageSize ImageSize { get; } = new ImageSize(0, 0);

        /// <summary>
        /// Типы модулей, одновременная работа которых возможно только с целью 3D камеры.
        /// </summary>
        private readonly IReadOnlyList<AnaliticsModuleType> _modulesSupported3D = new[]
        {
            AnaliticsModuleType.Volume3d,
            AnaliticsModuleType.RoomControl3D
        };

        /// <summary>
        /// Модули, которые не относятся к детекторам аналитики (т.е. нельзя проверить их доступность по списку доступных детекторов)
        /// </summary>
        private readonly IReadOnlyList<AnaliticsModuleType> _nonAnalitycsModuleTypes = new[]
        {
            AnaliticsModuleType.Common,
            AnaliticsModuleType.None
        };

        /// <summary>
        /// Starts empty, so CanSave run before OnParameterInitialized finds no Analysis node and
        /// returns true.
        /// </summary>
        private ObservableCollection<MenuTreeItem> _menuItems = new ObservableCollection<MenuTreeItem>();
        /// <summary>
        /// Set once in OnParameterInitialized from the server data. It decides the default engine
        /// name, whether the Analysis node gets a Common module, and which of the default and
        /// alternate engine commands is enabled.
        /// </summary>
        private bool _isArm;

        private bool _isSaveBtnEnabled;
        private bool _isSaveProgress;
        private string _errorSaveText;
        private string _succesSaveText;
        private DateTime _saveTime;
        private MenuTreeItem _selectedArea;
        /// <summary>
        /// Set only around nested assignments of SelectedArea and SelectedModuleTreeItem inside
        /// OnPropertyChanged; the two setters show how it changes their behaviour.
        /// </summary>
        private bool _skipPropertyChanged;
        private string _saveChangesText;
        private MenuModuleTreeItem _selectedModuleTreeItem;
        /// <summary>
        /// Wrapper around AnalyticsChannel created in OnParameterInitialized. Its channel's
        /// detector dictionary is edited in place by AddDetector, RemoveModule and SetEngine, and
        /// the same wrapper is passed to the child editors, so all edits land in one model.
        /// </summary>
        private ChannelInfo _channelInfo;
        /// <summary>
        /// True only while ShowDialog awaits a dialog. SetEngine, RemoveModule, AddModule and
        /// MainWindowOnClosing return early while it is set, so these handlers do not open a second
        /// dialog over the first.
        /// </summary>
        private bool _dialogHostIsOpen;
        /// <summary>
        /// Last value reported by the player's NotifyRequest3DLayer event; IsSource3D consults it
        /// for realtime sources only.
        /// </summary>
        private bool _isCan3DLayer;
        /// <summary>
        /// Guards Save against overlapping runs: a call made while one is in flight returns at
        /// once, and the finally block clears the flag.
        /// </summary>
        private bool _isAction;

        /// <summary>
        /// The commands are built before Parameter is set, so their handlers and predicates read
        /// _isArm and _channelInfo at execution time. The Closing handler is attached only when a
        /// main window exists at construction; Dispose detaches it under the same check.
        /// </summary>
        public EditChannelViewModel(AnalyticServiceHttp httpService) : base(httpService)
        {
            ContainerMessages = new SnackbarMessageQueue();
            AddModuleCommand = new CommandHandler(AddModule);
            RemoveModuleCommand = new CommandWithOneParameterHandler<AnaliticsModuleType>(RemoveModule);
            // The default-engine predicate is the negation of the alternate-engine predicate, so
            // for a given module type and _isArm exactly one of the two commands is enabled; the
            // random-demo command has its own predicate.
            DefaultEngineCommand = new CommandWithOneParameterHandler<AnaliticsModuleType>(SetDefaultEngine, (type) => !AnalyticsHelper.CanUseRockChip(type, _isArm));
            RandomDemoEngineCommand = new CommandWithOneParameterHandler<AnaliticsModuleType>(SetRandomEngine, AnalyticsHelper.CanUseRandomDemo);
            RockChipEngineCommand = new CommandWithOneParameterHandler<AnaliticsModuleType>(SetRockChipEngine, (type) => AnalyticsHelper.CanUseRockChip(type, _isArm));
            SaveChangesCommand = new CommandHandler(SaveChangesAsync, CanSave);

            if (Application.Current.MainWindow != null)
                Application.Current.MainWindow.Closing += MainWindowOnClosing;

            ImageSize.SizeChanged += ImageSize_SizeChanged;
        }

        /// <summary>
        /// Looks only at the first Analysis node. With no such node, for example after ChangeSource
        /// removed it because the source is empty, HasAnyDetectorWarning gets null and saving is
        /// allowed.
        /// </summary>
        private bool CanSave()
        {
            AnalizeTreeItem analizeTreeItem = MenuItems.OfType<AnalizeTreeItem>().FirstOrDefault();
            return !HasAnyDetectorWarning(analizeTreeItem);
        }

        /// <summary>
        /// ImageSize is get-only, so the instance never changes; raising its name makes bindings
        /// re-read the width and height that changed inside it.
        /// </summary>
        private void ImageSize_SizeChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(ImageSize));
        }

        /// <summary>
        /// Async void event handler: Cancel is set before the first await because once the handler
        /// has yielded, the window's Closing call has already returned and a later assignment has
        /// no effect. From here the application ends only through the explicit Shutdown calls
        /// below. While a dialog is open the close request is dropped and the window stays open.
        /// </summary>
        private async void MainWindowOnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            cancelEventArgs.Cancel = true;

            if (_dialogHostIsOpen)
                return;

            // Raised first so any subscriber that updates the channel runs before it is serialized
            // for the comparison.
            OnSaveSettings();

            AnalyticsChannel channel = _channelInfo.AnalyticsChannel;
            string currentState = channel.GetChannelCurrentSerialized();
            string original = channel.OriginalState;
            // An unchanged channel shuts down without asking; otherwise a yes/no dialog decides,
            // and answering no shuts down without saving.
            if (currentState == original)
            {
                Application.Current.Shutdown();
            }
            else
            {
                var dialog = new YesNoSimpleModalDialog
                {
                    Title = "ПОДТВЕРЖДЕНИЕ СОХРАНЕНИЯ",
                    MainText =
                        "Настройки канала были изменены. Сохранить настройки перед закрытием приложения?"
                };

                // Окно должно быть развернуто, чтобы отобрази диалоговое окно
                ((MainWindow) sender).WindowState = WindowState.Normal;

                bool result = await ShowDialog(dialog);

                // On yes the channel is saved first; if Save left ConnectError set, shutdown is
                // skipped and the window stays open.
                if (result)
                {
                    await Save();

                    if (!string.IsNullOrWhiteSpace(ConnectError)) return;
                }

                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Each engine command passes a fixed or computed engine name to SetEngine, which ignores
        /// module types the channel has no detector for.
        /// </summary>
        private void SetRandomEngine(AnaliticsModuleType type)
        {
            SetEngine(type, "RandomDemo");
        }

        private void SetRockChipEngine(AnaliticsModuleType type)
        {
            SetEngine(type, "TelreRexRC");
        }

        /// <summary>
        /// The name comes from AnalyticsHelper.GetEngineName with _isArm, the same call AddModule
        /// uses for a newly added detector.
        /// </summary>
        private void SetDefaultEngine(AnaliticsModuleType type)
        {
            SetEngine(type, AnalyticsHelper.GetEngineName(type, _isArm));
        }

        /// <summary>
        /// Maps the module type back to its detector key and changes only that detector's Engine
        /// string. Nothing happens while a dialog is open or when the channel has no detector of
        /// that type.
        /// </summary>
        private void SetEngine(AnaliticsModuleType type, string engine)
        {
            if (_dialogHostIsOpen)
                return;

            AnalyticsDetectorType detectorType = type.ConvertBackDetectorsType();
            Dictionary<AnalyticsDetectorType, DetectorSettings> detectors = _channelInfo.AnalyticsChannel.Analytics.Detectors;
            if (detectors.TryGetValue(detectorType, out DetectorSettings detectorSettings))
                detectorSettings.Engine = engine;
        }

        /// <summary>
        /// Asks for confirmation, then switches to the Source page before touching the model: that
        /// page change disposes the open module editor, so it is gone before its detector
        /// disappears. The detector is then removed from the dictionary and its node from the
        /// Analysis page.
        /// </summary>
        private async void RemoveModule(AnaliticsModuleType type)
        {
            if (_dialogHostIsOpen)
                return;

            var dialog = new YesNoSimpleModalDialog
            {
                Title = "ПОДТВЕРЖДЕНИE УДАЛЕНИЯ",
                MainText = "Вы действительно хотите удалить данный модуль аналитики?"
            };

            bool result = await ShowDialog(dialog);

            if (!result)
            {
                return;
            }

            SelectedArea = MenuItems.First(i => i.AnalyticsAreaType == AnalyticsAreaType.Source);

            AnalyticsChannel analyticsChannel = _channelInfo.AnalyticsChannel;
            // Dictionary.Remove returns false without throwing when the key is absent.
            analyticsChannel.Analytics.Detectors.Remove(type.ConvertBackDetectorsType());

            // First throws if no Analysis node, or no node of this module type, exists; AddModule
            // and AddAnalyticsMenuItem keep these nodes in step with the detector dictionary.
            var analizeTreeItem = (AnalizeTreeItem)MenuItems.First(i => i.AnalyticsAreaType == AnalyticsAreaType.Analize);
            MenuModuleTreeItem removeItem = analizeTreeItem.Items.First(i => i.ModuleType == type);
            analizeTreeItem.Items.Remove(removeItem);

            // The test is whether any of the three plate-related detectors remains after the
            // removal, not which type was removed. Example: with LicensePlateRecognition and Plate
            // present, removing Plate keeps the Services page; removing the last of them drops the
            // page and replaces PostProcessingSettings with a new default instance.
            bool isServices = analyticsChannel.Analytics.Detectors.Any(x =>
                x.Key is AnalyticsDetectorType.LicensePlateRecognition or AnalyticsDetectorType.Plate or AnalyticsDetectorType.AutoPlateCore);

            //Убираем модуль сервисов, если удаленный модуль был LPR
            if (!isServices)
            {
                RemoveMenuItem(AnalyticsAreaType.Services);
                analyticsChannel.PostProcessingSettings = new PostProcessingSettings();
            }
        }

        /// <summary>
        /// Called from ChangeSource. If the Analysis page exists it only re-evaluates warnings on
        /// its modules, which matters after the 3D capability changes. Otherwise it builds the
        /// page: a Common module first unless _isArm, then one module per detector in the channel.
        /// </summary>
        private void AddAnalyticsMenuItem()
        {
            //Добавляем модуль Видеоаналитика если он отсутствует
            bool isAnalizeTreeItem = MenuItems.Any(x => x.AnalyticsAreaType == AnalyticsAreaType.Analize);
            if (isAnalizeTreeItem)
            {
                var analyzes = MenuItems.OfType<AnalizeTreeItem>().First();
                RaiseDetectorAllModules(analyzes);
                return;
            }

            var template = new AnalizeTreeItem
            {
                AnalyticsAreaType = AnalyticsAreaType.Analize,
                Title = "Анализ",
                Items = _isArm
                    ? new ObservableCollection<MenuModuleTreeItem>()
                    : new ObservableCollection<MenuModuleTreeItem>
                    {
                        new(AnaliticsModuleType.Common)
                    }
            };
            var analizeTreeItem = template;

            foreach (var (detectorType, detectorSettings) in _channelInfo.AnalyticsChannel.Analytics.Detectors)
            {
                // A detector whose module item cannot be built is skipped instead of aborting the
                // whole page.
                try
                {
                    var engine = detectorSettings.Engine;

                    // This overload takes the detector type and its stored engine, whereas
                    // AddModule converts to a module type first.
                    var analiticItem = new MenuModuleTreeItem(detectorType, engine);
                    analizeTreeItem.Items.Add(analiticItem);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // Repeats the source check made by ChangeSource; without a source the built page is
            // discarded and nothing is added.
            if (!string.IsNullOrWhiteSpace(_channelInfo.AnalyticsChannel.Source))
            {
                RaiseDetectorAllModules(analizeTreeItem);
                MenuItems.Add(analizeTreeItem);
            }
        }

        /// <summary>
        /// Runs RaiseDetectorWarning for every module, so the save command is re-queried once per
        /// module.
        /// </summary>
        private void RaiseDetectorAllModules(AnalizeTreeItem analyzes)
        {
            if (analyzes.Items == null)
                return;

            foreach (var item in analyzes.Items)
                RaiseDetectorWarning(item);
        }

        /// <summary>
        /// Null-safe on both the page and its item list; true if at least one module carries any
        /// cause other than None.
        /// </summary>
        private static bool HasAnyDetectorWarning(AnalizeTreeItem analyzes)
        {
            return analyzes?.Items != null && analyzes.Items.Any(item => item.CauseAnalyticsModuleWarning != CauseAnalyticsModule.None);
        }

        /// <summary>
        /// Picks a warning for one module. 3D-only modules (Volume3d, RoomControl3D) get
        /// Source3DNotSupported unless IsSource3D is true. For other modules Common and None are
        /// never examined; servers with extended detector info map the license's reason through
        /// ConvertCause, older servers only clear the warning when the detector is listed as
        /// available. When the detector is not found the existing warning is kept. It ends by
        /// re-querying the save command, since warnings feed CanSave.
        /// </summary>
        private void RaiseDetectorWarning(MenuModuleTreeItem item)
        {
            ServerData serverData = Model.Data.ActiveServer.Data;

            if (_modulesSupported3D.Contains(item.ModuleType))
            {
                // Example: a RoomControl3D module on an RTSP source gives scheme Rtsp, IsSource3D
                // returns false, the module gets Source3DNotSupported and CanSave returns false
                // while that warning stays.
                item.CauseAnalyticsModuleWarning = IsSource3D() ? CauseAnalyticsModule.None : CauseAnalyticsModule.Source3DNotSupported;
            }
            else
            {
                bool extendedDetectors = VersionHelper.IsSupport(serverData, ServerFeatures.IsExtendedDetectorsInfoSupported);

                if (extendedDetectors)
                {
                    if (!_nonAnalitycsModuleTypes.Contains(item.ModuleType))
                    {
                        // A missing extended map leaves the warning unchanged rather than clearing
                        // it.
                        if (serverData.LicenseInfo.ExtendedAvailableDetectors != null)
                        {
                            AnalyticsDetectorType detectorType = item.ModuleType.ConvertBackDetectorsType();
                            if (serverData.LicenseInfo.ExtendedAvailableDetectors.TryGetValue(detectorType, out DetectorDescription description))
                            {
                                item.CauseAnalyticsModuleWarning = ConvertCause(description.NotSupportingReason);
                            }
                        }
                    }
                }
                else
                {
                    if (!_nonAnalitycsModuleTypes.Contains(item.ModuleType))
                    {
                        AnalyticsDetectorType detectorType = item.ModuleType.ConvertBackDetectorsType();
                        // Presence in AvailableDetectors is enough to clear the warning; the
                        // stored value is not inspected on these servers.
                        if (serverData.LicenseInfo.AvailableDetectors.TryGetValue(detectorType, out _))
                        {
                            item.CauseAnalyticsModuleWarning = CauseAnalyticsModule.None;
                        }
                    }
                }
            }

            RaiseCanSave();
        }

        /// <summary>
        /// Only two reasons map to warnings; null and every other reason give None.
        /// </summary>
        private static CauseAnalyticsModule ConvertCause(NotSupportingDetectorReasons? reasons)
        {
            return reasons switch
            {
                NotSupportingDetectorReasons.PlatformIsNotSupported => CauseAnalyticsModule.PlatformNotSupported,
                NotSupportingDetectorReasons.ProccessorNotSupported => CauseAnalyticsModule.ProcessorNotSupported,
                _ => CauseAnalyticsModule.None
            };
        }

        /// <summary>
        /// Realtime sources defer to the player's last 3D-layer report; Images3D and Camera3d count
        /// as 3D; any other scheme does not.
        /// </summary>
        private bool IsSource3D()
        {
            var schemeType = AnalyticsChannelEx.GetSourceSchemeType(_channelInfo.AnalyticsChannel);

            return schemeType switch
            {
                SourceSchemeType.Realtime => _isCan3DLayer,
                SourceSchemeType.Images3D => true,
                SourceSchemeType.Camera3d => true,
                _ => false
            };
        }

        /// <summary>
        /// Async void command handler. It asks the server data which detectors may be added to this
        /// channel and offers them in a dialog. The chosen detector gets default settings from
        /// AddDetector and a module node built with the engine actually stored on those settings;
        /// selecting that node opens its editor. An exception from AddDetector, such as an
        /// unsupported type or a detector already present, leaves both dictionary and menu
        /// untouched because the catch swallows it.
        /// </summary>
        private async void AddModule()
        {
            if (_dialogHostIsOpen)
                return;

            try
            {
                ServerData serverData = Model.Data.ActiveServer.Data;
                IReadOnlyList<AnalyticsDetectorType> settableChannelDetectors =
                    serverData.GetSettableDetectorsForChannel(_channelInfo);

                var dialog = new SetChannelDetectorsWindow(settableChannelDetectors);

                bool result = await ShowDialog(dialog);
                if (!result) return;

                // The Analysis node exists whenever the source is set; otherwise First throws and
                // the catch below absorbs it.
                var analizeTreeItem = (AnalizeTreeItem)MenuItems.First(i => i.AnalyticsAreaType == AnalyticsAreaType.Analize);

                AnalyticsDetectorType selectedDetector = dialog.SelectedDetector;
                AnaliticsModuleType moduleType = AnalyticsHelper.ConvertDetectorsType(selectedDetector);
                string engine = AnalyticsHelper.GetEngineName(moduleType, _isArm);
                DetectorSettings detector = AddDetector(selectedDetector, engine);

                var analitic = new MenuModuleTreeItem(moduleType, detector.Engine);
                analizeTreeItem.Items.Add(analitic);
                SelectedModuleTreeItem = analitic;

                // Same three plate-related types that RemoveModule and AddServicesMenuItem check,
                // but tested on the module type.
                bool isServices = moduleType is AnaliticsModuleType.LicensePlateRecognition or AnaliticsModuleType.Plate or AnaliticsModuleType.AutoPlateCore;
                if (isServices)
                    AddServicesMenuItem();

                // Runs after the node is added and selected; RaiseDetectorWarning ends with
                // RaiseCanSave, so the save command reflects the new module's status.
                RaiseDetectorWarning(analitic);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Sets the re-entrancy flag around the awaited MaterialDesign dialog and returns the
        /// dialog's boolean result.
        /// </summary>
        private async Task<bool> ShowDialog(IDialogWindow dialog)
        {
            _dialogHostIsOpen = true;
            var result = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
            _dialogHostIsOpen = false;
            return result;
        }

        /// <summary>
        /// Builds default settings for a detector type and stores them in the channel under that
        /// key. Default geometry uses coordinates between 0 and 1 on both axes. Dictionary.Add
        /// throws ArgumentException if the channel already has this detector, and unlisted types
        /// throw ArgumentOutOfRangeException before anything is stored, so a failed call adds
        /// nothing.
        /// </summary>
        private DetectorSettings AddDetector(AnalyticsDetectorType detector, string engine)
        {
            DetectorSettings detectorSettings;
            switch (detector)
            {
                case AnalyticsDetectorType.Motion:
                    detectorSettings = new MotionDetectorSettings
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.Heatmap:
                    detectorSettings = new HeatmapDetectorSettings
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.Counter:
                    // Default counting line: a horizontal segment from x 0.25 to x 0.75 at y 0.5,
                    // spanning the middle half of the range at mid height, with an average object
                    // size of 0.25 on each axis.
                    detectorSettings = new CounterDetectorSettings
                    {
                        Engine = engine,
                        AverageObjectSize = new SizeF(0.25f, 0.25f),
                        CounterLine = new Polyline
                        {
                            Points = new[]
                            {
                                new PointF(0.25f, 0.5f),
                                new PointF(0.75f, 0.5f),
                            }
                        }
                    };
                    break;
                case AnalyticsDetectorType.RcCounter:
                    // Same line as Counter, built from a List instead of an array and without an
                    // average object size.
                    detectorSettings = new RcCounterDetectorSettings
                    {
                        Engine = engine,
                        CounterLine = new Polyline
                        {
                            Points = new List<PointF>
                            {
                                new(0.25f, 0.5f),
                                new(0.75f, 0.5f),
                            }
                        }
                    };
                    break;
                case AnalyticsDetectorType.ObjectLeft:
                    detectorSettings = new ObjectLeftDetectorSettings
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.ObjectRemoved:
                    detectorSettings = new ObjectRemovedDetectorSettings
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.Sabotage:
                    detectorSettings = new SabotageDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.RcSabotage:
                    detectorSettings = new RcSabotageDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.CrossLine:
                    // One line with the same two points as the counter default.
                    detectorSettings = new CrossLineDetectorSettings
                    {
                        Engine = engine,
                        Lines = new List<Polyline>
                        {
                            new Polyline
                            {
                                Points = new[]
                                {
                                    new PointF(0.25f, 0.5f),
                                    new PointF(0.75f, 0.5f),
                                }
                            }
                        }
                    };
                    break;
                case AnalyticsDetectorType.RcCrossLine:
                    detectorSettings = new RcCrossLineDetectorSettings
                    {
                        Engine = engine,
                        Lines = new List<Polyline>
                        {
                            new()
                            {
                                Points = new List<PointF>
                                {
                                    new(0.25f, 0.5f),
                                    new(0.75f, 0.5f),
                                }
                            }
                        }
                    };
                    break;
                case AnalyticsDetectorType.Intrusion:
                    // One square area with corners at 0.25 and 0.75 on both axes; it covers 0.5 ×
                    // 0.5 = 0.25 of the unit range by area.
                    detectorSettings = new IntrusionDetectorSettings()
                    {
                        Engine = engine,
                        Areas = new List<Polygon> { new Polygon() { Points = new[] { new PointF(0.25f, 0.25f), new PointF(0.75f, 0.25f), new PointF(0.75f, 0.75f), new PointF(0.25f, 0.75f) } } }
                    };
                    break;
                case AnalyticsDetectorType.RcIntrusion:
                    detectorSettings = new RcIntrusionDetectorSettings()
                    {
                        Engine = engine,
                        Areas = new List<Polygon>
                        {
                            new()
                            {
                                Points = new List<PointF>
                                {
                                    new(0.25f, 0.25f),
                                    new(0.75f, 0.25f),
                                    new(0.75f, 0.75f),
                                    new(0.25f, 0.75f)
                                }
                            }
                        }
                    };
                    break;
                case AnalyticsDetectorType.Face:
                    // Face size limits of 0.1 and 0.3 on both axes.
                    detectorSettings = new FaceDetectorSettings()
                    {
                        Engine = engine,
                        MinFaceSize = new SizeF(0.1f, 0.1f),
                        MaxFaceSize = new SizeF(0.3f, 0.3f)
                    };
                    break;
                case AnalyticsDetectorType.Human:
                    // Human sizes from 0.1 × 0.3 up to 0.25 × 0.75; both keep a width-to-height
                    // ratio of 1:3.
                    detectorSettings = new HumanDetectorSettings()
                    {
                        Engine = engine,
                        MinHumanSize = new SizeF(0.1f, 0.3f),
                        MaxHumanSize = new SizeF(0.25f, 0.75f)
                    };
                    break;
                case AnalyticsDetectorType.FaceRecognition:
                    detectorSettings = new FaceRecognizerSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.RcFaceRecognition:
                    detectorSettings = new RcFaceRecognizerSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.Fire:
                    detectorSettings = new FireDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.RcFire:
                    detectorSettings = new RcFireDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.Smoke:
                    detectorSettings = new SmokeDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.RcSmoke:
                    detectorSettings = new RcSmokeDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.LoudSound:
                    detectorSettings = new LoudSoundDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.Speed:
                    detectorSettings = new SpeedDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.HiddenFace:
                    // A single Area rather than a list, with the same central square as Intrusion.
                    detectorSettings = new HiddenFaceDetectorSettings()
                    {
                        Engine = engine,
                        Area = new Polygon() { Points = new[] { new PointF(0.25f, 0.25f), new PointF(0.75f, 0.25f), new PointF(0.75f, 0.75f), new PointF(0.25f, 0.75f) } }
                    };
                    break;
                case AnalyticsDetectorType.Activity:
                    // One area from 0.25 to 0.5 on both axes, covering 0.25 × 0.25 = 0.0625 of the
                    // unit range, with one activity and one inactivity alarm time of one minute
                    // each.
                    detectorSettings = new ActivityDetectorSettings()
                    {
                        Engine = engine,
                        AreasActivityAlarmTime = new List<TimeSpan> { TimeSpan.FromMinutes(1) },
                        AreasInactivityAlarmTime = new List<TimeSpan> { TimeSpan.FromMinutes(1) },
                        Areas = new List<Polygon> { new() { Points = new[] { new PointF(0.25f, 0.25f), new PointF(0.5f, 0.25f), new PointF(0.5f, 0.5f), new PointF(0.25f, 0.5f) } } }
                    };
                    break;
                case AnalyticsDetectorType.LicensePlateRecognition:
                    detectorSettings = new LicensePlateRecognitionDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.WagonRecognition:
                    detectorSettings = new WagonRecognitionDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.Object:
                    detectorSettings = new ObjectDetectorSettings()
                    {
                        Engine = engine,
                        MinObjectSize = new SizeF(0.05f, 0.05f),
                        MaxObjectSize = new SizeF(0.5f, 0.5f)
                    };
                    break;
                case AnalyticsDetectorType.RoomControl:
                    // Object-count control on with a limit of 2, passageway control off, minimum
                    // time 20 s, reaction time 2 s, object sizes 0.05 to 0.5 and obstacle sizes
                    // 0.2 to 0.4 on both axes.
                    detectorSettings = new RoomControlDetectorSettings
                    {
                        Engine = engine,
                        ControlMaxObjectCount = true,
                        MinObjectSize = new SizeF(0.05f, 0.05f),
                        MaxObjectSize = new SizeF(0.5f, 0.5f),
                        MaxObjectCount = 2,
                        ControlPassageway = false,
                        MinimumTime = TimeSpan.FromSeconds(20),
                        MinObstacleSize = new SizeF(0.2f, 0.2f),
                        MaxObstacleSize = new SizeF(0.4f, 0.4f),
                        ReactionTime = TimeSpan.FromSeconds(2),
                    };
                    break;
                case AnalyticsDetectorType.DeviceControl:
                    // One smaller square from 0.35 to 0.65, covering 0.3 × 0.3 = 0.09 of the unit
                    // range, with 5 s activity and inactivity alarm times and a one-minute stored
                    // interval.
                    detectorSettings = new DeviceControlDetectorSettings
                    {
                        Engine = engine,
                        MinObjectSize = new SizeF(0.05f, 0.05f),
                        MaxObjectSize = new SizeF(0.5f, 0.5f),
                        Areas = new List<Polygon>()
                        {
                            new()
                            {
                                Points = new List<PointF>
                                {
                                    new(0.35f, 0.35f),
                                    new(0.65f, 0.35f),
                                    new(0.65f, 0.65f),
                                    new(0.35f, 0.65f),
                                }
                            }
                        },
                        //Указано по умолчанию в ТЗ
                        AreasActivityAlarmTime = new List<TimeSpan> { TimeSpan.FromSeconds(5) },
                        AreasInactivityAlarmTime = new List<TimeSpan> { TimeSpan.FromSeconds(5) },
                        StoredInterval = TimeSpan.FromMinutes(1)
                    };
                    break;
                case AnalyticsDetectorType.PersonalControl:
                    // Face mask control on, with face sizes from 0.05 to 0.1 on both axes.
                    detectorSettings = new PersonalControlDetectorSettings
                    {
                        Engine = engine,
                        ControlFaceMask = true,
                        MinFaceSize = new SizeF(0.05f, 0.05f),
                        MaxFaceSize = new SizeF(0.1f, 0.1f),
                    };
                    break;
                case AnalyticsDetectorType.ZoneControl:
                    // The zone starts as an empty polygon with no points; face control is on,
                    // human control off, and the start sizes are 0 × 0.
                    detectorSettings = new ZoneControlDetectorSettings
                    {
                        Engine = engine,
                        Zone = new Polygon
                        {
                            Points = Array.Empty<PointF>()
                        },
                        StartTime = TimeSpan.FromSeconds(30),
                        WorkTime = TimeSpan.FromSeconds(300),
                        ControlFace =
                        true,
                        MinFaceSize = new SizeF(0.05f, 0.05f),
                        MaxFaceSize = new SizeF(0.12f, 0.12f),
                        ControlHuman = false,
                        MinHumanSize = new SizeF(0.08f, 0.2f),
                        MaxHumanSize = new SizeF(0.12f, 0.8f),
                        StartObject = StartObject.FaceDetected,
                        StartControlTime = TimeSpan.FromSeconds(0),
                        MinStartSize = new SizeF(0, 0),
                        MaxStartSize = new SizeF(0, 0)
                    };
                    break;
                case AnalyticsDetectorType.QRCodes:
                    detectorSettings = new QRDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.SmokingControl:
                    detectorSettings = new SmokingControlDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.Weapon:
                    detectorSettings = new WeaponDetectorSettings()
                    {
                        Engine = engine,
                        Classifier = 0
                    };
                    break;
                case AnalyticsDetectorType.RcWeapon:
                    detectorSettings = new RcWeaponDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.ObjectClassDetector:
                    detectorSettings = new ObjectClassDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.HardhatControl:
                    detectorSettings = new HardhatControlDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.Plate:
                    detectorSettings = new PlateDetectorSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.QRVerification:
                    detectorSettings = new QRVerifierSettings()
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.CoverallsControl:
                    // One coveralls colour entry with red legs and body.
                    var colorCoveralls = new ColorCoveralls
                    {
                        LegsColor = Color.Red,
                        BodyColor = Color.Red,
                    };
                    detectorSettings = new CoverallsControlDetectorSettings()
                    {
                        Engine = engine,
                        Colors = new[]
                        {
                            colorCoveralls
                        }
                    };
                    break;
                case AnalyticsDetectorType.Volume3d:
                    detectorSettings = new VolumeDetectorSettings3D
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.PoseDetector:
                    detectorSettings = new PoseDetectorSettings
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.GestureDetector:
                    detectorSettings = new GestureDetectorSettings
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.ObjectCounterDetector:
                    detectorSettings = new ClassCounterDetectorSettings
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.LoiteringDetector:
                    detectorSettings = new LoiteringDetectorSettings
                    {
                        Engine = engine,
                        Areas = new List<Polygon>()
                        {
                            new()
                            {
                                Points = new List<PointF>()
                                {
                                    new(0.25f, 0.25f),
                                    new(0.75f, 0.25f),
                                    new(0.75f, 0.75f),
                                    new(0.25f, 0.75f),
                                }
                            }
                        }
                    };
                    break;
                case AnalyticsDetectorType.ProtectiveEquipmentDetector:
                    detectorSettings = new ProtectiveEquipmentDetectorSettings
                    {
                        Engine = engine,
                    };
                    break;
                case AnalyticsDetectorType.ItemsDetector:
                    detectorSettings = new ItemsDetectorSettings
                    {
                        Engine = engine,
                    };
                    break;
                case AnalyticsDetectorType.RoomControl3D:
                    detectorSettings = new RoomControlDetectorSettings3D
                    {
                        Engine = engine,
                    };
                    break;
                case AnalyticsDetectorType.SafetyControl:
                    detectorSettings = new SafetyDetectorSettings
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.AutoPlateCore:
                    detectorSettings = new AutoPlateCoreDetectorSettings
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.WagonPlateCore:
                    detectorSettings = new WagonPlateCoreDetectorSettings
                    {
                        Engine = engine
                    };
                    break;
                case AnalyticsDetectorType.RcLoiteringDetector:
                    detectorSettings = new RcLoiteringDetectorSettings
                    {
                        Engine = engine,
                        Areas = new List<Polygon>()
                        {
                            new()
                            {
                                Points = new List<PointF>()
                                {
                                    new(0.25f, 0.25f),
                                    new(0.75f, 0.25f),
                                    new(0.75f, 0.75f),
                                    new(0.25f, 0.75f),
                                }
                            }
                        }
                    };
                    break;
                case AnalyticsDetectorType.RcMotion:
                    detectorSettings = new RcMotionDetectorSettings
                    {
                        Engine = engine,
                    };
                    break;
                case AnalyticsDetectorType.RcClassCounterDetector:
                    detectorSettings = new ClassCounterDetectorSettingsRc
                    {
                        Engine = engine,
                    };
                    break;
                case AnalyticsDetectorType.RcShiftDetector:
                    detectorSettings = new RcShiftDetectorSettings
                    {
                        Engine = engine,
                    };
                    break;
                // Any other detector type throws before anything is stored; AddModule swallows the
                // exception.
                default:
                    throw new ArgumentOutOfRangeException(nameof(detector), detector, null);
            }

            // Last step, so the dictionary changes only once the settings were built.
            _channelInfo.AnalyticsChannel.Analytics.Detectors.Add(detector, detectorSettings);
            return detectorSettings;
        }

        /// <summary>
        /// Handed to the source and automation editors as an Action and also run when the player
        /// reports 3D capability. With a source it adds the Analysis, Automation, Channel groups
        /// and Services pages, each only if missing and Services only with a plate-related
        /// detector. Without a source it removes all four, which also lifts any module-warning
        /// block on saving.
        /// </summary>
        private void ChangeSource()
        {
            if (!string.IsNullOrWhiteSpace(_channelInfo.AnalyticsChannel.Source))
            {
                AddAnalyticsMenuItem();
                AddAutomationMenuItem();
                AddChannelsGroupAttachmentMenuItem();
                AddServicesMenuItem();
            }
            else
            {
                RemoveMenuItem(AnalyticsAreaType.Analize);
                RemoveMenuItem(AnalyticsAreaType.Automatic);
                RemoveMenuItem(AnalyticsAreaType.ChannelsGroups);
                RemoveMenuItem(AnalyticsAreaType.Services);
            }

            RaiseCanSave();
        }

        /// <summary>
        /// ICommand has no method to raise CanExecuteChanged, so the command is cast to its
        /// concrete handler; a command of any other type is left alone.
        /// </summary>
        private void RaiseCanSave()
        {
            if (SaveChangesCommand is CommandHandler commandHandler)
                commandHandler.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A no-op for an absent page, but it always re-queries the save command, since removing
        /// the Analysis page changes what CanSave sees.
        /// </summary>
        private void RemoveMenuItem(AnalyticsAreaType itemType)
        {
            MenuTreeItem menuTreeItem = MenuItems.FirstOrDefault(x => x.AnalyticsAreaType == itemType);

            if (menuTreeItem != null)
            {
                MenuItems.Remove(menuTreeItem);
            }

            RaiseCanSave();
        }

        /// <summary>
        /// Returns when the page already exists, so repeated ChangeSource calls add it once.
        /// </summary>
        private void AddAutomationMenuItem()
        {
            //Добавляем модуль "Автоматизация" если он отсутствует
            bool needAddItem = MenuItems.Any(x => x.AnalyticsAreaType == AnalyticsAreaType.Automatic);
            if (needAddItem)
                return;

            var automationsTreeItem = new SimpleMenuTreeItem()
            {
                AnalyticsAreaType = AnalyticsAreaType.Automatic,
                Title = "Автоматизация"
            };

            MenuItems.Add(automationsTreeItem);
        }

        private void AddChannelsGroupAttachmentMenuItem()
        {
            //Добавляем модуль "Группы каналов" если он отсутствует
            bool needAddItem = MenuItems.Any(x => x.AnalyticsAreaType == AnalyticsAreaType.ChannelsGroups);
            if (needAddItem)
                return;

            var automationsTreeItem = new SimpleMenuTreeItem()
            {
                AnalyticsAreaType = AnalyticsAreaType.ChannelsGroups,
                Title = "Группы каналов"
            };

            MenuItems.Add(automationsTreeItem);
        }

        /// <summary>
        /// Two conditions: at least one plate-related detector must be present, and the page must
        /// not exist yet.
        /// </summary>
        private void AddServicesMenuItem()
        {
            //Проверяем нужно ли добавить модуль "Сервисы"
            if (!_channelInfo.AnalyticsChannel.Analytics.Detectors.Any(x =>
                    x.Key is AnalyticsDetectorType.LicensePlateRecognition or AnalyticsDetectorType.Plate or AnalyticsDetectorType.AutoPlateCore))
                return;

            //Добавляем модуль "Сервисы" если он отсутствует
            bool needAddItem = MenuItems.Any(x => x.AnalyticsAreaType == AnalyticsAreaType.Services);
            if (needAddItem)
                return;

            var automationsTreeItem = new SimpleMenuTreeItem()
            {
                AnalyticsAreaType = AnalyticsAreaType.Services,
                Title = "Сервисы"
            };

            MenuItems.Add(automationsTreeItem);
        }

        /// <summary>
        /// Async void override: it returns to its caller at the first await, then keeps yielding in
        /// 10 ms steps until OnParameterInitialized has assigned AnalyticsChannel.
        /// </summary>
        protected override async void OnViewInitalized()
        {
            base.OnViewInitalized();

            while (AnalyticsChannel == null)
                await Task.Delay(10);
        }

        /// <summary>
        /// Central navigation: after the base notification, a change of SelectedModuleTreeItem
        /// opens the chosen detector module's editor and a change of SelectedArea opens a page.
        /// Both branches return early while the new value is null or the view is not created, then
        /// dispose and clear every existing child editor, stop audio processing, and finally tell
        /// the player whether to highlight the analysis zone.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SelectedModuleTreeItem))
            {
                if (SelectedModuleTreeItem == null) return;
                if (View == null) return;

                // Base-class flag reset on every module change; only the Statistic page and its
                // status handler set it again.
                IsConnect = false;

                // With the flag on, the SelectedArea setter stores the Analysis page before
                // RaisePropertyChanged, which then gets an equal value; entering the page branch
                // here would dispose the editors and null SelectedModuleTreeItem, undoing this
                // selection.
                _skipPropertyChanged = true;
                SelectedArea = MenuItems.FirstOrDefault(x => x.AnalyticsAreaType == AnalyticsAreaType.Analize);
                _skipPropertyChanged = false;

                ErrorSaveText = null;
                SuccesSaveText = null;
                IsSaveBtnEnabled = false;

                // The audio handler is detached before disposal, so the realtime controller no
                // longer holds a delegate into a disposed view model.
                foreach (var oldViewModel in ChildViewModels)
                {
                    if (oldViewModel is AnalyticsModuleLoudSoundViewModel analyticsModuleLoudSoundViewModel &&
                        VideoPlayer.VideoRealtimeController is TelreRexRealtimeController controller)
                    {
                        controller.AudioDecoded -= analyticsModuleLoudSoundViewModel.AudioDecoded;
                    }

                    oldViewModel.Dispose();
                }

                ChildViewModels.Clear();

                var schemeType = AnalyticsChannelEx.GetSourceSchemeType(_channelInfo.AnalyticsChannel);
                // Starts the player for realtime sources outside debug mode unless the realtime
                // controller subtype reports it is already open; a controller of any other type
                // also leads to a start.
                if (schemeType == SourceSchemeType.Realtime && !VideoPlayer.IsDebugModeActive &&
                    VideoPlayer.VideoRealtimeController is not TelreRexRealtimeController { IsOpen: true })
                {
                    VideoPlayer.StartPlayer();
                }

                // Not awaited; audio is started again only in the loud-sound case below.
                VideoPlayer.VideoRealtimeController?.StopAudioProcessAsync();

                ViewModelBase childViewModel;
                // Each case navigates the matching view and view model into View.Container, passes
                // the channel info, this instance as ISaveSettingsProvider and ImageSize as
                // Parameter, and registers the child so the next change can dispose it. None opens
                // nothing; an unknown module type throws to whoever set SelectedModuleTreeItem.
                switch (SelectedModuleTreeItem.ModuleType)
                {
                    case AnaliticsModuleType.None:
                        break;
                    case AnaliticsModuleType.Common:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleCommon, AnalyticsModuleCommonViewModel, DataModel>(Model, View.Container, _httpService);
                        // The Common editor alone also receives the license's available options as
                        // a fourth item.
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize, Model.Data.ActiveServer.Data.LicenseInfo.AvailableOptions);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Sabotage:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleSabotage, AnalyticsModuleSabotageViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcSabotage:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcSabotage, AnalyticsModuleRcSabotageViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Counter:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleCounter, AnalyticsModuleCounterViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcCounter:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcCounter, AnalyticsModuleRcCounterViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Heatmap:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleHeatmap, AnalyticsModuleHeatmapViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Motion:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleMotion, AnalyticsModuleMotionViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.CrossLine:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleCrossLine, AnalyticsModuleCrossLineViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcCrossLine:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcCrossLine, AnalyticsModuleRcCrossLineViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.ObjectRemoved:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleObjectGrabed, AnalyticsModuleObjectGrabedViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.ObjectLeft:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleObjectLost, AnalyticsModuleObjectLostViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Face:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleFace, AnalyticsModuleFaceViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Human:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleHuman, AnalyticsModuleHumanViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Intrusion:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleIntrusion, AnalyticsModuleIntrusionViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcIntrusion:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcIntrusion, AnalyticsModuleRcIntrusionViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Fire:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleFire, AnalyticsModuleFireViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcFire:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcFire, AnalyticsModuleRcFireViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Smoke:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleSmoke, AnalyticsModuleSmokeViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcSmoke:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcSmoke, AnalyticsModuleRcSmokeViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.LoudSound:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleLoudSound, AnalyticsModuleLoudSoundViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);

                        // The loud-sound editor receives decoded audio only from a
                        // TelreRexRealtimeController. Audio processing is started for any
                        // controller, and it is not awaited.
                        if (childViewModel is AnalyticsModuleLoudSoundViewModel analyticsModuleLoudSoundViewModel
                            && VideoPlayer.VideoRealtimeController != null)
                        {
                            if (VideoPlayer.VideoRealtimeController is TelreRexRealtimeController controller)
                            {
                                // This subscription is undone in the module branch, the page
                                // branch and Dispose, each time before the child is disposed.
                                controller.AudioDecoded += analyticsModuleLoudSoundViewModel.AudioDecoded;
                            }

                            VideoPlayer.VideoRealtimeController.ProcessAudioAsync().ConfigureAwait(false);
                        }

                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Speed:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleSpeed, AnalyticsModuleSpeedViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.FaceRecognition:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleFaceRecognition, AnalyticsModuleFaceRecognitionViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcFaceRecognition:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcFaceRecognition, AnalyticsModuleRcFaceRecognitionViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.HiddenFace:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleHiddenFace, AnalyticsModuleHiddenFaceViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Activity:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleActivity, AnalyticsModuleActivityViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.LicensePlateRecognition:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleLicensePlateRecognition, AnalyticsModuleLicensePlateRecognitionViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Plate:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModulePlateControl, AnalyticsModulePlateControlViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.AutoPlateCore:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleAutoPlateCoreView, AnalyticsModuleAutoPlateCoreViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.WagonPlateCore:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleWagonPlateCoreView, AnalyticsModuleWagonPlateCoreViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.WagonRecognition:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleWagonRecognition, AnalyticsModuleWagonRecognitionViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Object:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleObject, AnalyticsModuleObjectViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RoomControl:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRoomControl, AnalyticsModuleRoomControlViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.DeviceControl:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleDeviceControl, AnalyticsModuleDeviceControlViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.PersonalControl:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModulePersonalControl, AnalyticsModulePersonalControlViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.ZoneControl:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleZoneControl, AnalyticsModuleZoneControlViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.QRCodes:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleQRCodes, AnalyticsModuleQRCodesViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.QRVerification:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleQRVerification, AnalyticsModuleQRVerificationViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.SmokingControl:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleSmokingControl, AnalyticsModuleSmokingControlViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Weapon:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleWeapon, AnalyticsModuleWeaponViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcWeapon:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcWeapon, AnalyticsModuleRcWeaponViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.ObjectClassDetector:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleObjectClassDetector, AnalyticsModuleObjectClassDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.HardhatControl:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleHardhatControlDetector, AnalyticsModuleHardhatControlDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.CoverallsControl:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleCoverallsControl, AnalyticsModuleCoverallsControlViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.Volume3d:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleVolumeDetector3D, AnalyticsModuleVolumeDetector3DViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.PoseDetector:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModulePoseDetectorView, AnalyticsModulePoseDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.GestureDetector:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleGestureDetectorView, AnalyticsModuleGestureDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.ClassCounterDetector:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleMultiObjectCounterDetectorView, AnalyticsModuleMultiObjectCounterViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.LoiteringDetector:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleLoiteringDetectorView, AnalyticsModuleLoiteringDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.ProtectiveEquipmentDetector:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleProtectiveEquipmentDetectorView, AnalyticsModuleProtectiveEquipmentDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.ItemsDetector:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleItemsDetectorView, AnalyticsModuleItemsDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RoomControl3D:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRoomControl3D, AnalyticsModuleRoomControl3DViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.SafetyControl:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleSafetyDetectorView, AnalyticsModuleSafetyDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcLoiteringDetector:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcLoiteringDetectorView, AnalyticsModuleRcLoiteringDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcMotion:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcMotionDetectorView, AnalyticsModuleRcMotionDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcClassCounterDetector:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcClassCounterDetectorView, AnalyticsModuleRcClassCounterDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.UploadDetector:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleUploadView, AnalyticsModuleUploadViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.UploadDetector3D:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModule3DUploadView, AnalyticsModule3DUploadViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    case AnaliticsModuleType.RcShiftDetector:
                        childViewModel = NavigationManager.NavigateTo<AnalyticsModuleRcShiftDetectorView, AnalyticsModuleRcShiftDetectorViewModel, DataModel>(Model, View.Container, _httpService);
                        childViewModel.Parameter = (_channelInfo, (ISaveSettingsProvider)this, ImageSize);
                        ChildViewModels.Add(childViewModel);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(SelectedModuleTreeItem.ModuleType),
                            SelectedModuleTreeItem.ModuleType, null);
                }

                //Проверка нужно ли подсвечивать зону в видеопотоке, что бы информировать пользователя об корректной зоне (без авто-поворота сетки)
                bool needToDisplayZone =
                    SelectedModuleTreeItem.ModuleType != AnaliticsModuleType.Common
                    && SelectedModuleTreeItem.ModuleType != AnaliticsModuleType.AutoPlateCore
                    && SelectedModuleTreeItem.ModuleType != AnaliticsModuleType.WagonPlateCore;

                // For Common, AutoPlateCore and WagonPlateCore this passes false; every other
                // module passes true.
                VideoPlayer.TrySetNeedToDisplayZone(needToDisplayZone);
                VideoPlayer.SetAnalysisZone();
            }
            else if (propertyName == nameof(SelectedArea))
            {
                // Page branch. Besides the teardown shared with the module branch, it detaches the
                // statistic page's PropertyChanged handler, so a disposed statistic view model
                // stops updating IsConnect and ConnectError.
                if (SelectedArea == null) return;
                if (View == null) return;

                IsConnect = false;
                ErrorSaveText = null;
                SuccesSaveText = null;
                IsSaveBtnEnabled = false;

                foreach (var childViewModel in ChildViewModels)
                {
                    if(childViewModel is StatisticChannelViewModel statisticChannelVm)
                        statisticChannelVm.PropertyChanged -= StatisticVm_PropertyChanged;

                    if (childViewModel is AnalyticsModuleLoudSoundViewModel analyticsModuleLoudSoundViewModel &&
                        VideoPlayer.VideoRealtimeController is TelreRexRealtimeController controller)
                    {
                        controller.AudioDecoded -= analyticsModuleLoudSoundViewModel.AudioDecoded;
                    }

                    childViewModel.Dispose();
                }

                ChildViewModels.Clear();

                VideoPlayer.VideoRealtimeController?.StopAudioProcessAsync();

                var schemeType = AnalyticsChannelEx.GetSourceSchemeType(_channelInfo.AnalyticsChannel);

                // Clears the module selection: with the flag on, the setter stores null and
                // raises, and the module branch returns at once on null. The field is left null,
                // so the next module assignment takes the setter's null path and always raises.
                _skipPropertyChanged = true;
                SelectedModuleTreeItem = null;
                _skipPropertyChanged = false;
                // Each page case enables saving and navigates its view into View.Container;
                // Analysis opens no page of its own and instead selects a module. An unknown page
                // type throws.
                switch (SelectedArea.AnalyticsAreaType)
                {
                    case AnalyticsAreaType.Source:

                        IsSaveBtnEnabled = true;

                        ViewModelBase viewModel = NavigationManager
                            .NavigateTo<EditChannelSource, EditChannelSourceViewModel, DataModel>(Model, View.Container, _httpService);
                        // The source editor gets the most context: the player as video controller
                        // and debug controller, its connector and channel-changed callback,
                        // ChangeSource to rebuild the pages, and ImageSize. The last three items
                        // are packed in a nested tuple whose final Action<bool> is null; the
                        // receiving view model must unpack the same shape.
                        viewModel.Parameter = (_channelInfo, (IVideoControllerManager)VideoPlayer, VideoPlayer.VisualConnector, (ISaveSettingsProvider)this, (Action)ChangeSource, (Action<bool>)VideoPlayer.SelectedChannelChangedCallback, ImageSize, ((IDebugModeController)VideoPlayer, ServerConnectManager, (Action<bool>)null));
                        ChildViewModels.Add(viewModel);

                        break;
                    case AnalyticsAreaType.Automatic:
                        IsSaveBtnEnabled = true;

                        ViewModelBase saveChannelChildVm = NavigationManager.NavigateTo<EditChannelAutomation, EditChannelAutomationViewModel, DataModel>(Model, View.Container, _httpService);
                        // Automation and channel groups receive the bare AnalyticsChannel instead
                        // of the ChannelInfo wrapper; automation also gets ChangeSource.
                        saveChannelChildVm.Parameter = (_channelInfo.AnalyticsChannel, (IVideoControllerManager)VideoPlayer, VideoPlayer.VisualConnector, (ISaveSettingsProvider)this, (Action)ChangeSource);
                        ChildViewModels.Add(saveChannelChildVm);
                        break;
                    // Opens the Common module through SelectedModuleTreeItem, which runs the
                    // module branch and sets IsSaveBtnEnabled back to false. Where _isArm left the
                    // Common module out, FirstOrDefault gives null and no editor is opened until a
                    // module is chosen.
                    case AnalyticsAreaType.Analize:

                        IsSaveBtnEnabled = true;
                        SaveChangesText = null;
                        //определяем общую настройку и отображаем её

                        SelectedModuleTreeItem = ((AnalizeTreeItem) SelectedArea).Items.FirstOrDefault(i => i.ModuleType == AnaliticsModuleType.Common);

                        break;
                    case AnalyticsAreaType.ChannelsGroups:
                        IsSaveBtnEnabled = true;

                        ViewModelBase vm = NavigationManager.NavigateTo<EditChannelsGroupAttachmentView, EditChannelsGroupAttachmentViewModel, DataModel>(Model, View.Container, _httpService);
                        vm.Parameter = (_channelInfo.AnalyticsChannel, (ISaveSettingsProvider)this);
                        ChildViewModels.Add(vm);
                        break;
                    // IsConnect follows the saved snapshot's IsEnabled, not the unsaved toggle;
                    // StatisticVm_PropertyChanged keeps it current afterwards. The handler is
                    // attached before Parameter is set, so it also sees changes raised during
                    // parameter initialization.
                    case AnalyticsAreaType.Statistic:

                        IsSaveBtnEnabled = true;
                        IsConnect = _channelInfo.AnalyticsChannel.GetChannelOriginal().IsEnabled;

                        var statisticVm = NavigationManager.NavigateTo<StatisticChannel, StatisticChannelViewModel, DataModel>(Model, View.Container, _httpService);
                        statisticVm.PropertyChanged += StatisticVm_PropertyChanged;

                        statisticVm.Parameter = _channelInfo;
                        ChildViewModels.Add(statisticVm);

                        break;
                    case AnalyticsAreaType.Services:
                        IsSaveBtnEnabled = true;

                        var servicesVm = NavigationManager.NavigateTo<EditChannelsServices, EditChannelsServicesViewModel, DataModel>(Model, View.Container, _httpService);
                        servicesVm.Parameter = (_channelInfo.AnalyticsChannel, (ISaveSettingsProvider)this);
                        ChildViewModels.Add(servicesVm);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Pages other than detector modules never highlight the analysis zone.
                VideoPlayer.TrySetNeedToDisplayZone(false);
                VideoPlayer.SetAnalysisZone();
            }
        }

        /// <summary>
        /// Case guards are tried in order. A ChannelStatus change sets IsConnect false when the
        /// camera is reported turned off, when the saved channel is disabled or when the status is
        /// null, and true only otherwise. A ConnectError change is copied into this view model's
        /// ConnectError. Example: saved channel disabled with a status present matches the second
        /// guard, so IsConnect becomes false.
        /// </summary>
        private void StatisticVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as StatisticChannelViewModel;

            switch (e.PropertyName)
            {
                case nameof(vm.ChannelStatus) when VideoPlayer.VisualConnector.MainStatus.Type == ConnectionStatusType.CameraTurnOff:
                case nameof(vm.ChannelStatus) when !_channelInfo.AnalyticsChannel.GetChannelOriginal().IsEnabled:
                case nameof(vm.ChannelStatus) when vm?.ChannelStatus == null:
                {
                    IsConnect = false;
                    break;
                }
                case nameof(vm.ChannelStatus):
                {
                    IsConnect = true;
                    break;
                }
                case nameof(vm.ConnectError):
                {
                    ConnectError = vm.ConnectError;
                    break;
                }
            }
        }

        /// <summary>
        /// Parsing the user info of the URI is the whole check: any exception from
        /// GetUsernamePassword gives false, otherwise true, and the extracted name and password are
        /// discarded. Save uses it for archive, realtime, RTSP and external sources.
        /// </summary>
        public static bool ValidateSourceWithAccount(Uri uri)
        {
            try
            {
                uri.GetUsernamePassword(out _, out _);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Async void handler of SaveChangesCommand. It stamps SaveTime, raises SaveSettings so
        /// subscribers write into the channel, then awaits Save. The scheme switch afterwards does
        /// nothing for the listed schemes; any other value throws after the save has already run.
        /// </summary>
        private async void SaveChangesAsync()
        {
            SaveTime = DateTime.Now;

            OnSaveSettings();
            await Save();

            var schemeType = AnalyticsChannel.GetSourceSchemeType();
            switch (schemeType)
            {
                case SourceSchemeType.Archive:
                case SourceSchemeType.Realtime:
                case SourceSchemeType.Rtsp:
                    break;
                case SourceSchemeType.Images:
                    break;
                case SourceSchemeType.File:
                    break;
                case SourceSchemeType.Images3D:
                    break;
                case SourceSchemeType.Camera3d:
                case SourceSchemeType.External:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Base navigation runs first, then SaveSettings. When the channel is unchanged, or CanSave
        /// reports a module warning, the edited channel is swapped back to its original without
        /// asking, so changes that cannot be saved are dropped. Otherwise a yes/no dialog decides:
        /// no restores, yes saves and stays on this page if ConnectError is set. Both paths end on
        /// the analysis settings page.
        /// </summary>
        protected override async void Back()
        {
            base.Back();

            OnSaveSettings();

            AnalyticsChannel analyticsChannel = _channelInfo.AnalyticsChannel;
            string currentState = analyticsChannel.GetChannelCurrentSerialized();
            string original = analyticsChannel.OriginalState;
            if (!CanSave() || currentState == original)
            {
                RestoreChannelSettings(analyticsChannel);
                NavigationManager.NavigateTo<AnalyzeSettings, AnalyzeSettingsViewModel, DataModel>(Model, ViewContainer, _httpService, this);
            }
            else
            {
                var dialog = new YesNoSimpleModalDialog
                {
                    Title = "ПОДТВЕРЖДЕНИЕ СОХРАНЕНИЯ", 
                    MainText = "Настройки канала были изменены. Сохранить настройки?"
                };

                bool result = await ShowDialog(dialog);
                
                if (!result)
                {
                    RestoreChannelSettings(analyticsChannel);
                }
                else
                {
                    await Save();
                    
                    if (!string.IsNullOrWhiteSpace(ConnectError)) 
                        return;
                }

                NavigationManager.NavigateTo<AnalyzeSettings, AnalyzeSettingsViewModel, DataModel>(Model, ViewContainer, _httpService, this);
            }
        }

        /// <summary>
        /// Replaces the edited channel in the server's channel array with its original snapshot,
        /// after calling CreateChannelOriginal on that snapshot so it gets its own baseline. The
        /// edited instance must still be in the array; otherwise IndexOf returns -1 and the
        /// assignment throws.
        /// </summary>
        private void RestoreChannelSettings(AnalyticsChannel analyticsChannel)
        {
            AnalyticsChannel originalChannel = analyticsChannel.GetChannelOriginal();
            originalChannel.CreateChannelOriginal();
            AnalyticsServer activeServer = Model.Data.ActiveServer;
            AnalyticsChannel[] analyticsChannels = activeServer.Data.AnalyticsChannels;
            analyticsChannels[Array.IndexOf(analyticsChannels, analyticsChannel)] = originalChannel;
        }

        /// <summary>
        /// Runs every composite validator built for the channel's detectors and video source and
        /// keeps those reporting errors. With none it returns true without a dialog; otherwise it
        /// lists them and returns the user's answer.
        /// </summary>
        private async Task<bool> CheckDetectors()
        {
            IEnumerable<BaseCompositeAnalyticsValidator> validators =
                ValidatorFactory.GetCompositeValidators(_channelInfo.AnalyticsChannel.Analytics.Detectors,
                    _channelInfo.AnalyticsChannel.Analytics, new VideoSourceData(VideoPlayer.VisualConnector));

            // Each validator runs exactly once; an empty list means every validator passed.
            List<ValidateCompositeStatus> messages = validators.Select(valid => valid.Validate()).Where(answer => answer.HasErrors).ToList();
            if (messages.Count <= 0)
                return true;

            var dialog = new InfoScrollerDialog
            {
                Title = "Валидация настроек",
                SubTitle =
                    $"Настройки детекторов не соответсвуют рекомендуемым.{Environment.NewLine}Это может привести к непредвиденным последствиям.",
                Validators = new ObservableCollection<ValidateCompositeStatus>(messages),
                FooterTitle = "Измените настройки в соответсвии с рекомендуемыми или обратитесь в тех. поддержку"
            };

            return await ShowDialog(dialog);
        }

        /// <summary>
        /// Top-level save. It clears previous messages, shows progress, turns off debug mode when
        /// the player reports a source change, then picks a URI check by source scheme: account
        /// parsing for archive, realtime, RTSP and external, a directory check for image folders, a
        /// file check for files, and acceptance for 3D cameras. An empty source sets ConnectError
        /// here, but execution continues into the switch.
        /// </summary>
        private async Task Save()
        {
            if (_isAction)
                return;

            try
            {
                _isAction = true;
                ConnectError = null;
                ErrorSaveText = null;
                SuccesSaveText = null;
                IsSaveProgress = true;

                if (string.IsNullOrWhiteSpace(_channelInfo.AnalyticsChannel.Source))
                    ConnectError = "Источник не установлен";

                var schemeType = AnalyticsChannelEx.GetSourceSchemeType(_channelInfo.AnalyticsChannel);

                // IsSourceChanged is reset in the finally block whatever the outcome.
                if (VideoPlayer.IsSourceChanged)
                    VideoPlayer.IsDebugModeActive = false;

                switch (schemeType)
                {
                    case SourceSchemeType.Archive:
                        await Save(ValidateSourceWithAccount);
                        break;
                    case SourceSchemeType.Realtime:
                        await Save(ValidateSourceWithAccount);
                        break;
                    case SourceSchemeType.Images:
                        await Save(ValidateImagesSource);
                        break;
                    case SourceSchemeType.Images3D:
                        await Save(ValidateImagesSource);
                        break;
                    case SourceSchemeType.File:
                        await Save(ValidateFileSource);
                        break;
                    case SourceSchemeType.Rtsp:
                    case SourceSchemeType.External:
                        await Save(ValidateSourceWithAccount);
                        break;
                    case SourceSchemeType.Camera3d:
                        await Save(ValidateCamera3d);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            finally
            {
                // Runs even when validation or the server call throws, so the guard, the progress
                // flag and the source-changed flag are cleared on every exit.
                _isAction = false;
                IsSaveProgress = false;
                VideoPlayer.IsSourceChanged = false;
            }
        }

        /// <summary>
        /// Parses AnalyticsChannel.Source as an absolute Uri; a source without a scheme, such as a
        /// bare relative path, throws in the constructor and gets the same error as a failed check,
        /// with the exception text written to Trace. Any ConnectError, including one set earlier by
        /// the caller, stops the save. Otherwise neuro-dependent options are reset, the channel is
        /// sent, and on success the original snapshot is refreshed so Back and closing see no
        /// pending changes.
        /// </summary>
        private async Task Save(Func<Uri, bool> validate)
        {
            try
            {
                if (!validate(new Uri(AnalyticsChannel.Source)))
                    ConnectError = "Источник задан неверно";
            }
            catch (Exception ex)
            {
                ConnectError = "Источник задан неверно";
                Trace.WriteLine(ex.Message);
            }

            if (!string.IsNullOrWhiteSpace(ConnectError))
                return;

            // Done before sending, so the server receives the reset options.
            DisableNeuroTrackingModules(_channelInfo);

            await SaveChannel();

            if (!string.IsNullOrWhiteSpace(ConnectError))
                return;

            _channelInfo.AnalyticsChannel.CreateChannelOriginal();
            SuccesSaveText = @"Данные успешно сохранены";
        }

        /// <summary>
        /// Acts only when the channel's NeuroTracking flag is off. Each detector implementing one
        /// of three interfaces has its class filter, target filter or neuro flag reset; the switch
        /// stops at the first matching case, so settings implementing two of them are reset only
        /// for the first. Exceptions, such as a missing Analyse object, are swallowed. The changes
        /// stay in the model and are saved with it.
        /// </summary>
        private void DisableNeuroTrackingModules(ChannelInfo channelInfo)
        {
            try
            {
                if (channelInfo.AnalyticsChannel.Analytics.Analyse.NeuroTracking)
                    return;

                foreach (var detectorsValue in channelInfo.AnalyticsChannel.Analytics.Detectors)
                {
                    switch (detectorsValue.Value)
                    {
                        case INeurotrackedDetectorSettings detectorSettings:
                            detectorSettings.Classes = ObjectClassType.Unclassified;
                            break;
                        case INeurotrackedTargetDetectorSettings neurotrackSettings:
                            neurotrackSettings.Targets = ObjectClassType.Unclassified;
                            break;
                        case INeurousedDetectorSettings neuroSettings:
                            neuroSettings.UseNeuro = false;
                            break;
                    }
                }
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Uses the URI's LocalPath; File.Exists returns false for a missing file, for a directory
        /// path and for a path it cannot check.
        /// </summary>
        private bool ValidateFileSource(Uri uri)
        {
            string path = uri.LocalPath;

            return File.Exists(path);
        }

        /// <summary>
        /// Accepts any URI that parsed.
        /// </summary>
        private bool ValidateCamera3d(Uri uri)
        {
            return true;
        }

        /// <summary>
        /// Directory.Exists returns false for a missing folder or for a file path.
        /// </summary>
        private bool ValidateImagesSource(Uri uri)
        {
            string path = uri.LocalPath;

            return Directory.Exists(path);
        }
        
        /// <summary>
        /// Sends the channel as an SDK Channel under its index to the active server. Three
        /// outcomes: success with no ConnectError returns quietly; a ConnectError set during the
        /// call is copied into ErrorSaveText; a false result without an error sets a generic
        /// ConnectError only, which still stops Save(validate) before the snapshot refresh.
        /// </summary>
        private async Task SaveChannel()
        {
            // A disabled channel also switches the player out of debug mode.
            if (!_channelInfo.AnalyticsChannel.IsEnabled)
                VideoPlayer.IsDebugModeActive = false;

            ServerData activeServerData = Model.Data.ActiveServer.Data;
            Uri serviceUri = GetServerUri(activeServerData);

            int channelId = _channelInfo.AnalyticsChannel.Index;
            Channel sdkChannel = _channelInfo.AnalyticsChannel.ConstructSdkChannel();
            bool saveResult = await UpdateAnalyticsChannelAsync(serviceUri, channelId, sdkChannel);

            if (saveResult && string.IsNullOrWhiteSpace(ConnectError))
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(ConnectError))
            {
                ErrorSaveText = ConnectError;
                return;
            }

            ConnectError = "Ошибка обработки данных на сервере при сохранении общих настроек";
        }

        /// <summary>
        /// Undoes what the constructor and OnParameterInitialized set up: player event handlers,
        /// the player itself, the ImageSize and main-window handlers, every child editor with the
        /// same audio and statistic detaching as the navigation branches, and the connection
        /// manager. VideoPlayer and ServerConnectManager must exist, so OnParameterInitialized must
        /// have run.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            VideoPlayer.NotifyRequest3DLayer -= VideoPlayer_NotifyRequest3DLayer;
            VideoPlayer.ActualImageSize.SizeChanged -= ActualImageSize_SizeChanged;

            VideoPlayer.StopPlayer();
            ImageSize.SizeChanged -= ImageSize_SizeChanged;

            if (Application.Current.MainWindow != null)
                Application.Current.MainWindow.Closing -= MainWindowOnClosing;

            foreach (var childViewModel in ChildViewModels)
            {
                if (childViewModel is StatisticChannelViewModel statisticChannelVm)
                    statisticChannelVm.PropertyChanged -= StatisticVm_PropertyChanged;

                if (childViewModel is AnalyticsModuleLoudSoundViewModel analyticsModuleLoudSoundViewModel &&
                    VideoPlayer.VideoRealtimeController is TelreRexRealtimeController controller)
                {
                    controller.AudioDecoded -= analyticsModuleLoudSoundViewModel.AudioDecoded;
                }

                childViewModel.Dispose();
            }

            ChildViewModels.Clear();

            ServerConnectManager.Dispose();
        }

        /// <summary>
        /// Parameter holds the channel index as a boxed int; First throws if the active server has
        /// no channel with that index. The connection manager and _isArm are computed before the
        /// player, which takes both, and _channelInfo exists before any page opens. Only the state
        /// and source pages are created here; ChangeSource adds the rest when the source editor or
        /// the player's 3D notification calls it.
        /// </summary>
        protected override void OnParameterInitialized()
        {
            base.OnParameterInitialized();

            int id = (int)Parameter;
            ServerConnectManager = new ServerConnectManager(this, Model.Data.ActiveServer.Data.ServerInfo.ApiVersion);
            AnalyticsServer analyticsServer = Model.Data.ActiveServer;
            Version version = VersionHelper.GetVersion(Model.Data.ActiveServer.Data.ServerInfo.ApiVersion);

            AnalyticsChannel = analyticsServer.Data.AnalyticsChannels.First(ch => ch.Index == id);
            _isArm = IsArmArchitecture(Model.Data.ActiveServer.Data);
            VideoPlayer = new VideoPlayerViewModel(AnalyticsChannel, analyticsServer.Data, ServerConnectManager, _httpService.GetBearer(), version, _isArm);

            VideoPlayer.NotifyRequest3DLayer += VideoPlayer_NotifyRequest3DLayer;
            VideoPlayer.ActualImageSize.SizeChanged += ActualImageSize_SizeChanged;

            _channelInfo = new ChannelInfo(AnalyticsChannel);

            OnPropertyChanged(nameof(IsChannelEnabled));

            MenuItems = new ObservableCollection<MenuTreeItem>
            {
                new StateChannelMenuTreeItem
                {
                    AnalyticsAreaType = AnalyticsAreaType.Statistic,
                    Title = "Состояние канала"
                },
                new SimpleMenuTreeItem
                {
                    AnalyticsAreaType = AnalyticsAreaType.Source,
                    Title = "Источник"
                }
            };

            // MenuItems[1] is the Source page. The field is still null, so the setter's null path
            // raises and the Source editor opens, if the view exists, before the player starts.
            SelectedArea = MenuItems[1];
            VideoPlayer.StartPlayer();
        }

        /// <summary>
        /// Stores the 3D capability and reruns ChangeSource, whose AddAnalyticsMenuItem
        /// re-evaluates module warnings. Example: a Volume3d module on a realtime source carries
        /// Source3DNotSupported until this event reports true; IsSource3D then returns true and the
        /// warning clears.
        /// </summary>
        private void VideoPlayer_NotifyRequest3DLayer(bool isCan3DLayer)
        {
            _isCan3DLayer = isCan3DLayer;

            ChangeSource();
        }

        /// <summary>
        /// Copies width and height instead of replacing the object, because ImageSize is get-only
        /// and the same instance is held by every child editor. A sender of another type is
        /// ignored.
        /// </summary>
        private void ActualImageSize_SizeChanged(object sender, EventArgs e)
        {
            var imageSize = sender as ImageSize;
            if (imageSize != null)
            {
                ImageSize.Width = imageSize.Width;
                ImageSize.Height = imageSize.Height;
            }
        }

        /// <summary>
        /// Null-conditional invoke: with no subscribers nothing happens.
        /// </summary>
        private void OnSaveSettings()
        {
            SaveSettings?.Invoke(this, EventArgs.Empty);
        }
    }
}
