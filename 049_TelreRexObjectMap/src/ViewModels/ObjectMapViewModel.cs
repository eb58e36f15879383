/*
 * Drives an object-map widget: on initialization it restores the selected map, card size and
 * expanded folders from the widget, and it writes selection and folder changes back to it. Changes
 * to SelectedItem or SelectedMap are handled in OnPropertyChanged, which tears down the previous
 * per-map view model and its handlers before it builds a new one and rebuilds the list of cameras
 * that have an analytics module. Alarm events from the subscriber are queued on the matching
 * camera view model and passed to the camera adorner when it is showing that camera. While
 * AutoSwitching is on, a 30-second periodic timer cycles the adorner through the analytics cameras
 * on the UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Catel.MVVM;
using TelreRex.Client.Controls.TreeView;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.UICommon;

namespace TelreRex.ObjectMap.ViewModels
{
    public class ObjectMapViewModel : ViewModelBase, ISelectedTreeItemOwner
    {
        #region Data properties

        public static readonly Catel.Data.PropertyData WidgetProperty = RegisterProperty<ObjectMapViewModel, ObjectMapWidget>(x => x.Widget, () => null);

        [Model(SupportIEditableObject = false)]
        public ObjectMapWidget Widget
        {
            get => GetValue<ObjectMapWidget>(WidgetProperty);
            set => SetValue(WidgetProperty, value);
        }

        public static readonly Catel.Data.PropertyData SelectedMapProperty = RegisterProperty<ObjectMapViewModel, ObjectMap>(x => x.SelectedMap, () => null);

        public ObjectMap SelectedMap
        {
            get => GetValue<ObjectMap>(SelectedMapProperty);
            set => SetValue(SelectedMapProperty, value);
        }

        public static readonly Catel.Data.PropertyData SelectedMapVmProperty = RegisterProperty<ObjectMapViewModel, SelectedMapViewModel>(x => x.SelectedMapVm, () => null);

        public SelectedMapViewModel SelectedMapVm
        {
            get => GetValue<SelectedMapViewModel>(SelectedMapVmProperty);
            private set => SetValue(SelectedMapVmProperty, value);
        }

        public static readonly Catel.Data.PropertyData ObjectMapProviderProperty =
            RegisterProperty<ObjectMapViewModel, IObjectMapProvider>(x => x.ObjectMapProvider, () => null);

        [Model(SupportIEditableObject = false)]
        public IObjectMapProvider ObjectMapProvider
        {
            get => GetValue<IObjectMapProvider>(ObjectMapProviderProperty);
            set => SetValue(ObjectMapProviderProperty, value);
        }

        public static readonly Catel.Data.PropertyData MapsProperty = RegisterProperty<ObjectMapViewModel, ReadOnlyObservableCollection<ObjectMap>>(x => x.Maps);

        /// <summary>
        /// Catel fills this from ObjectMapProvider.Maps through the ViewModelToModel mapping, so
        /// the navigation and lookup methods read the provider's collection.
        /// </summary>
        [ViewModelToModel(nameof(ObjectMapProvider), nameof(IObjectMapProvider.Maps))]
        public ReadOnlyObservableCollection<ObjectMap> Maps
        {
            get => GetValue<ReadOnlyObservableCollection<ObjectMap>>(MapsProperty);
            set => SetValue(MapsProperty, value);
        }

        public static readonly Catel.Data.PropertyData CameraAdornerVideoCellViewModelProperty =
            RegisterProperty<ObjectMapViewModel, CameraAdornerViewModel>(x => x.CameraAdornerVideoCellViewModel);

        public CameraAdornerViewModel CameraAdornerVideoCellViewModel
        {
            get => GetValue<CameraAdornerViewModel>(CameraAdornerVideoCellViewModelProperty);
            private set => SetValue(CameraAdornerVideoCellViewModelProperty, value);
        }

        public static readonly Catel.Data.PropertyData IsObjectMapsOpenedProperty = RegisterProperty<ObjectMapViewModel, bool>(x => x.IsObjectMapsOpened);
        public bool IsObjectMapsOpened
        {
            get => GetValue<bool>(IsObjectMapsOpenedProperty);
            private set => SetValue(IsObjectMapsOpenedProperty, value);
        }


        public static readonly Catel.Data.PropertyData HasCamerasWithAnalyticsProperty = RegisterProperty<ObjectMapViewModel, bool>(x => x.HasCamerasWithAnalytics);
        public bool HasCamerasWithAnalytics
        {
            get => GetValue<bool>(HasCamerasWithAnalyticsProperty);
            private set => SetValue(HasCamerasWithAnalyticsProperty, value);
        }

        public static readonly Catel.Data.PropertyData SelectedItemProperty =
            RegisterProperty<ObjectMapViewModel, TreeItem>(x => x.SelectedItem);

        public TreeItem SelectedItem
        {
            get => GetValue<TreeItem>(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public static readonly Catel.Data.PropertyData ExpandedFoldersIDProperty =
            RegisterProperty<ObjectMapViewModel, ObservableCollection<string>>(x => x.ExpandedFoldersID);

        public ObservableCollection<string> ExpandedFoldersID
        {
            get => GetValue<ObservableCollection<string>>(ExpandedFoldersIDProperty);
            set => SetValue(ExpandedFoldersIDProperty, value);
        }

        public static readonly Catel.Data.PropertyData CardSizeProperty = RegisterProperty<ObjectMapViewModel, double>(x => x.CardSize);

        public double CardSize
        {
            get => GetValue<double>(CardSizeProperty);
            set => SetValue(CardSizeProperty, value);
        }

        public static readonly Catel.Data.PropertyData ViewModeProperty =
            RegisterProperty<ObjectMapViewModel, ObjectMapViewMode>(x => x.ViewMode);

        public ObjectMapViewMode ViewMode
        {
            get => GetValue<ObjectMapViewMode>(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        public static readonly Catel.Data.PropertyData DemoCamerasProperty = RegisterProperty<ObjectMapViewModel, ObservableCollection<ObjectMapCameraViewModel>>(x => x.CamerasWithAnalyticsVideo);

        public ObservableCollection<ObjectMapCameraViewModel> CamerasWithAnalyticsVideo
        {
            get => GetValue<ObservableCollection<ObjectMapCameraViewModel>>(DemoCamerasProperty);
            private set => SetValue(DemoCamerasProperty, value);
        }

        public static readonly Catel.Data.PropertyData AutoSwitchingProperty = RegisterProperty<ObjectMapViewModel, bool>(x => x.AutoSwitching);

        public bool AutoSwitching
        {
            get => GetValue<bool>(AutoSwitchingProperty);
            set => SetValue(AutoSwitchingProperty, value);
        }

        #endregion

        #region Commands

        public Command NavigateToLeftCommand { get; }
        public Command NavigateToRightCommand { get; }
        public Command OpenObjectMapsCommand { get; }
        public Command<ObjectMapTransition> SelectMapCommand { get; }
        public Command<ObjectMapCamera> ShowCameraCommand { get; }
        public Command ExpandAllFoldersCommand { get; }
        public Command CollapseAllFoldersCommand { get; }
        public Command<TreeFolder> ExpandFolderCommand { get; }
        public Command<TreeFolder> CollapseFolderCommand { get; }
        public Command AutoSwitchCommand { get; }

        #endregion

        private IViewModelFactory ViewModelFactory { get; }
        /// <summary>
        /// The timer that is currently running, if any. StartTimer's loop compares against it, so
        /// replacing or clearing this field silences ticks that were already dispatched.
        /// </summary>
        PeriodicTimer _periodicTimer;
        /// <summary>
        /// Index in CamerasWithAnalyticsVideo of the camera last shown by auto-switching; -1 means
        /// none yet, so the first tick shows index 0.
        /// </summary>
        int _switchId = -1;

        public ObjectMapViewModel(
            ObjectMapWidget widget,
            IObjectMapProvider objectMapProvider,
            IViewModelFactory viewModelFactory,
            IEventSource eventSource)
        {
            // eventSource is only used to build the event subscriber below, so it is checked here
            // instead of being stored.
            if (eventSource == null) throw new ArgumentNullException(nameof(eventSource));
            Widget = widget ?? throw new ArgumentNullException(nameof(widget));
            ObjectMapProvider = objectMapProvider ?? throw new ArgumentNullException(nameof(objectMapProvider));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

            NavigateToLeftCommand = new Command(LeftImage);
            NavigateToRightCommand = new Command(RightImage);
            ShowCameraCommand = new Command<ObjectMapCamera>(ShowCamera);
            OpenObjectMapsCommand = new Command(OpenObjectMaps);
            SelectMapCommand = new Command<ObjectMapTransition>(SelectMap);
            ExpandAllFoldersCommand = new Command(ExpandAllFolders);
            CollapseAllFoldersCommand = new Command(CollapseAllFolders);
            ExpandFolderCommand = new Command<TreeFolder>(ExpandFolder);
            CollapseFolderCommand = new Command<TreeFolder>(CollapseFolder);
            AutoSwitchCommand = new Command(AutoSwitch);

            _objectMapEventSubscriber = new ObjectMapEventSubscriber(eventSource);
            _objectMapEventSubscriber.OnAlarmEvent += OnAlarmEvent;

            // The view mode is read from the widget once and is then pushed onto each new
            // SelectedMapVm when the map changes.
            ViewMode = Widget.ViewMode;
        }

        void StopTimer()
        {
            // Disposing a PeriodicTimer makes a pending WaitForNextTickAsync return false, which
            // ends the loop started in StartTimer.
            _periodicTimer?.Dispose();
            _periodicTimer = null;
        }

        ObjectMapCamera NextCamera()
        {
            // Steps _switchId cyclically through the list. With 3 cameras and _switchId at -1,
            // calls give 0, 1, 2, and then 2 is not below 2, so it wraps to 0.
            int count = CamerasWithAnalyticsVideo.Count;

            if (_switchId < count-1)
            {
                _switchId++;
            }
            else
            {
                _switchId = 0;
            }

            return CamerasWithAnalyticsVideo[_switchId].Camera;
        }

        void StartTimer()
        {
            // No camera is shown at start; the first switch happens only after the first 30-second
            // tick.
            var timer = new PeriodicTimer(TimeSpan.FromSeconds(30));
            _periodicTimer = timer;

            // The wait loop runs on the thread pool, and each tick is marshalled to the UI thread
            // with Dispatcher.Invoke because ShowCamera changes view-model state.
            Task.Run(async () =>
            {
                while (await timer.WaitForNextTickAsync())
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Skips a tick that was queued before StopTimer ran or before a newer
                        // timer replaced this one.
                        if (_periodicTimer != timer) return;
                        var camera = NextCamera();
                        ShowCamera(camera);
                    });
                }
            });
        }

        void AutoSwitch()
        {
            // Toggling only flips the flag; OnPropertyChanged then starts or stops the timer.
            AutoSwitching = !AutoSwitching;
        }

        void OpenObjectMaps()
        {
            IsObjectMapsOpened = !IsObjectMapsOpened;
        }

        public void ShowCamera(ObjectMapCamera camera)
        {
            // The adorner is created on first use and reused after that. HideCamera destroys it,
            // so the next call creates a fresh one.
            CameraAdornerVideoCellViewModel ??= ViewModelFactory.CreateViewModel<CameraAdornerViewModel>(null);

            CameraAdornerVideoCellViewModel?.SwitchTo(camera);
            // Single throws if the camera is not in the current map's CamerasVM exactly once.
            // PopEvent takes the camera's queued event, if there is one, so that it can be
            // proposed to the adorner.
            var lastEvent = SelectedMapVm.CamerasVM.Single(x => x.Camera == camera).PopEvent();

            if (null != lastEvent)
            {
                CameraAdornerVideoCellViewModel?.SetProposedEvent(lastEvent);
            }
        }

        public void HideCamera()
        {
            if (CameraAdornerVideoCellViewModel != null)
            {
                CatelViewModelHelper.Destroy(CameraAdornerVideoCellViewModel);
                CameraAdornerVideoCellViewModel = null;
            }
        }

        void OnAlarmEvent(ObjectMapCamera camera, MarkerEvent ev)
        {
            // Only cameras on the selected map whose EventTypes include the event's runtime type
            // are considered. With no selected map, or no match, the event is dropped.
            var controlViewModel =
                SelectedMapVm?
                    .CamerasVM
                    .Where(x => x.Camera.EventTypes.Contains(ev.GetType()))
                    .SingleOrDefault(x => x.Camera == camera);

            if (controlViewModel is not { })
            {
                return;
            }

            // If the camera view model does not accept the event, nothing further is done with it.
            if (!controlViewModel.PushEvent(ev))
            {
                return;
            }

            // When the adorner is showing this same camera, a queued event is popped so that it is
            // consumed, and the incoming event is proposed directly.
            if (CameraAdornerVideoCellViewModel != null
                && CameraAdornerVideoCellViewModel.Camera == camera
                && controlViewModel.PopEvent() is not null)
            {
                CameraAdornerVideoCellViewModel.SetProposedEvent(ev);
            }
        }

        protected override void OnPropertyChanged(Catel.Data.AdvancedPropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SelectedMap):
                    {
                        // Order matters here: hide the adorner, detach handlers from the old map
                        // view model, release and destroy it, and only then build the new one.
                        HideCamera();

                        if (SelectedMapVm != null)
                        {
                            foreach (var cam in SelectedMapVm.CamerasVM)
                            {
                                cam.PropertyChanged -= CameraVmOnPropertyChanged;
                            }
                            SelectedMapVm.CamerasVM.CollectionChanged -= CamerasVMOnCollectionChanged;
                            SelectedMapVm.DecrementUsing();
                            CatelViewModelHelper.Destroy(SelectedMapVm);
                            SelectedMapVm = null;
                        }

                        if (SelectedMap is not null)
                        {
                            // FindMap falls back to the first map when the ID is unknown, so the
                            // widget may store a different map's ID, or null when Maps is empty.
                            var findedMap = FindMap(SelectedMap?.ID);
                            var mapId = findedMap?.ID;

                            Widget.SelectedMapID = mapId;

                            SelectedMapVm = ViewModelFactory.CreateViewModel<SelectedMapWithRealObjectsViewModel>(SelectedMap);

                            // This has to run after SelectedMapVm is assigned, because
                            // CreateCamerasCollection reads that property.
                            CamerasWithAnalyticsVideo = CreateCamerasCollection();

                            // The collection handler rebuilds the analytics list when cameras are
                            // added or removed. The per-camera handlers are attached to the
                            // cameras present at this point.
                            SelectedMapVm.CamerasVM.CollectionChanged += CamerasVMOnCollectionChanged;

                            foreach (var cam in SelectedMapVm.CamerasVM)
                            {
                                cam.PropertyChanged += CameraVmOnPropertyChanged;
                            }
 
                            SelectedMapVm.ViewMode = ViewMode;

                            // This keeps the tree selection in line when the map changed through
                            // navigation or a transition, and it only runs when a tree item is
                            // already selected and points elsewhere.
                            if (SelectedItem != null && SelectedMap != null && SelectedMap.ID != SelectedItem.ID)
                            {
                                SelectedItem = ObjectMapProvider.FindContentByID(SelectedMap.ID);
                            }

                            // Points the subscriber at the new map so that its alarm events reach
                            // OnAlarmEvent.
                            _objectMapEventSubscriber.UpdateObjectMap(SelectedMap);
                        }
                    }
                    break;
                case nameof(SelectedItem):
                    {
                        HideCamera();

                        // Only content items select a map; selecting a folder leaves the current
                        // map as it is. The map's image is initialised before it becomes
                        // SelectedMap.
                        if (e.NewValue is TreeContent content)
                        {
                            var map = content.Content as ObjectMap;
                            map.InitImage();
                            SelectedMap = map;
                        }
                    }
                    break;
                case nameof(CardSize):
                    {
                        // The card size is written through to the widget so that it is kept there.
                        Widget.CardSize = CardSize;
                    }
                    break;
                case nameof(AutoSwitching):
                    {
                        // Each toggle creates a new timer or disposes the current one. _switchId
                        // is kept, so switching resumes after the last camera shown.
                        if (AutoSwitching)
                        {
                            StartTimer();
                        }
                        else
                        {
                            StopTimer();
                        }
                    }
                    break;
            }

            base.OnPropertyChanged(e);
        }

        private void CameraVmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ObjectMapCameraViewModel cam)
            {
                // The list is rebuilt only when a camera gains an analytics module; setting it to
                // null does not trigger a rebuild here.
                if (e.PropertyName == nameof(cam.AnalyticsModule) && cam.AnalyticsModule != null)
                {
                    CamerasWithAnalyticsVideo = CreateCamerasCollection();
                }
            }
        }

        private void CamerasVMOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CamerasWithAnalyticsVideo = CreateCamerasCollection();
        }

        private ObservableCollection<ObjectMapCameraViewModel> CreateCamerasCollection()
        {
            // Without a selected map, or without its camera list, the result is empty. Otherwise
            // null entries and cameras with no analytics module are dropped.
            var camsVm = SelectedMapVm?.CamerasVM == null
                ? Array.Empty<ObjectMapCameraViewModel>()
                : SelectedMapVm.CamerasVM
                    .Where(camera => camera != null)
                    .Where(camera => camera.AnalyticsModule != null);

            var cams = camsVm.ToList();
            // As a side effect, this updates HasCamerasWithAnalytics on every rebuild.
            HasCamerasWithAnalytics = cams.Any();
            return new ObservableCollection<ObjectMapCameraViewModel>(cams);
        }

        protected override Task InitializeAsync()
        {
            // Shares the widget's collection instead of copying it, so folder expand and collapse
            // calls on the widget show up here.
            ExpandedFoldersID = Widget.ExpandedFoldersID;
            // The widget checks its stored state against the provider before the stored map ID is
            // looked up.
            Widget.CheckMaps(ObjectMapProvider);
            // SelectedMap is set before SelectedItem, so the tree-sync check in OnPropertyChanged
            // is skipped on this first selection.
            SelectedMap = FindMap(Widget.SelectedMapID);
            CardSize = Widget.CardSize;
            SelectedItem = ObjectMapProvider.FindContentByID(Widget.SelectedMapID);
            CamerasWithAnalyticsVideo = CreateCamerasCollection();
            return base.InitializeAsync();
        }

        protected override Task CloseAsync()
        {
            // The subscriber is detached and disposed, and the timer stopped, before the selection
            // is cleared, so no alarm or tick arrives during teardown.
            _objectMapEventSubscriber.OnAlarmEvent -= OnAlarmEvent;
            _objectMapEventSubscriber.Dispose();
            StopTimer();
            
            // Setting this to null runs the teardown branch in OnPropertyChanged, which hides the
            // adorner and destroys the map view model.
            SelectedMap = null;
            SelectedItem = null;
            ExpandedFoldersID = null;
            return base.CloseAsync();
        }

        private ObjectMap FindMap(string mapID)
        {
            // Returns the exact match if there is one, otherwise the first map, and null only when
            // Maps is empty.
            return Maps.FirstOrDefault(m => m.ID == mapID) ?? Maps.FirstOrDefault();
        }

        private void RightImage()
        {
            // Moves forward and wraps around. With 3 maps, index 0 becomes 1, and index 2 becomes
            // 0. A map that is not found also becomes 0.
            int index = Maps.IndexOf(SelectedMap);

            if (index < 0)
                index = 0;
            else if (index >= Maps.Count - 1)
                index = 0;
            else
                ++index;
            SelectedMap = GetMapByIndex(index);
        }

        private void LeftImage()
        {
            // Moves backward and wraps around. With 3 maps, index 0 becomes 2 and index 2 becomes
            // 1. A map that is not found becomes 0.
            int index = Maps.IndexOf(SelectedMap);

            if (index < 0)
                index = 0;
            else if (index < 1)
                index = Maps.Count - 1;
            else
                --index;
            SelectedMap = GetMapByIndex(index);
        }

        private ObjectMap GetMapByIndex(int idx)
        {
            // Out-of-range indexes give null, for example index 0 when Maps is empty.
            if (idx < 0) return null;
            if (idx >= Maps.Count) return null;
            return Maps[idx];
        }

        private void ExpandAllFolders()
        {
            // The widget stores each folder's ID, and the tree reads expansion state from those
            // IDs.
            foreach (var folder in ObjectMapProvider.GetAllFolders())
            {
                Widget.SaveExpandedFolder(folder.ID);
            }
        }

        private void CollapseAllFolders()
        {
            foreach (var folder in ObjectMapProvider.GetAllFolders())
            {
                Widget.RemoveExpandedFolder(folder.ID);
            }
        }

        private void ExpandFolder(TreeFolder expandedFolder)
        {
            // Null folders are ignored, and so are folders already marked expanded, which keeps
            // the ID list free of repeats.
            if (expandedFolder == null || Widget.ExpandedFoldersID.Contains(expandedFolder.ID))
                return;

            Widget.SaveExpandedFolder(expandedFolder.ID);
        }

        private void CollapseFolder(TreeFolder collapsedFolder)
        {
            // Only IDs already in the expanded list are removed; a null folder is ignored.
            if (collapsedFolder == null || !Widget.ExpandedFoldersID.Contains(collapsedFolder.ID))
                return;

            Widget.RemoveExpandedFolder(collapsedFolder.ID);
        }

        private void SelectMap(ObjectMapTransition transition)
        {
            // Transitions name their target by ID. An ID that is not in Maps leaves the selection
            // unchanged.
            var map = Maps.FirstOrDefault(m => m.ID == transition.NextMapID);

            if (map != null)
            {
                SelectedMap = map;
            }
        }

        /// <summary>
        /// Created in the constructor and disposed in CloseAsync. It raises OnAlarmEvent for the
        /// map last passed to UpdateObjectMap.
        /// </summary>
        private readonly ObjectMapEventSubscriber _objectMapEventSubscriber;
    }
}
