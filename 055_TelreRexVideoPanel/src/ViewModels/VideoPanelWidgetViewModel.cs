/*
 * Shows one video panel grid at a time inside a widget, chosen from a tree of panels, a favorites
 * list, hotkeys, an auto-show timer or alarm events. A selection moves from SelectedTreeViewItem
 * to SelectedVideoPanelItem and then to Widget.SelectedVideoPanelID. The widget's change handler
 * then closes the open VideoPanelViewModel and opens a new one, whose cells go to the grid
 * controller for decoding. Entering edit mode creates the channel tree, events editor and show
 * editor view models and wires commands into them; leaving edit mode destroys them. Suspend,
 * Unsuspend and cell expansion either empty and refill the grid or only stop and start decoding,
 * depending on VideoOptions.BreakConnectionInSuspend. CloseAsync unsubscribes the handlers and
 * disposes the objects the class owns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Catel;
using Catel.Data;
using Catel.Logging;
using Catel.MVVM;
using Catel.Services;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using TelreRex.VideoPanel.Profile;
using TelreRex.VideoPanel.ViewModels.VideoPanelsTree;

namespace TelreRex.VideoPanel.ViewModels
{
    using VideoPanel = TelreRex.Client.SDK.VideoPanel;

    /// <summary>
    /// Implements IDropTarget so favorites can be reordered by dragging one favorite item onto
    /// another.
    /// </summary>
    internal class VideoPanelWidgetViewModel : WidgetViewModelBase<VideoPanelWidget>, IDropTarget
    {
        /// <summary>
        /// Receives the channel tree selection and the panel cell selection from both sides, and
        /// holds callbacks that push each side into the other: SynchronizeTreeSelection and
        /// SynchronizeVideoPanelSelection.
        /// </summary>
        private readonly SelectionSyncManager _selectionSyncManager;
        /// <summary>
        /// Receives the cells of the open panel through SetCellsAsync, AddCells and
        /// RemoveCellAsync, and is disposed in CloseAsync.
        /// </summary>
        private readonly MixedRealTimeGridController _gridController;
        
        /// <summary>
        /// Guards the write of SelectedVideoPanelName back into the panel model so a change coming
        /// back from the model is not written again.
        /// </summary>
        private bool _selfUpdating;
        /// <summary>
        /// Remembers whether the views list was open outside edit mode, so leaving edit mode closes
        /// the list only if edit mode opened it.
        /// </summary>
        private bool _viewsListWasOpened;
        /// <summary>
        /// Set when the selected panel changes while the cells tab is hidden; the switch is then
        /// made when IsCellsOpened becomes true.
        /// </summary>
        private bool _videoPanelNeedChange;
        /// <summary>
        /// True only between a Suspend that emptied the grid (BreakConnectionInSuspend) and the
        /// next Unsuspend, which uses it to choose how to restore.
        /// </summary>
        private bool _isCellsHardSuspended;
        /// <summary>
        /// While true, OnSelectedVideoPanelItemChanged does not stop the auto-show timer, so a
        /// switch made by the timer keeps playback running.
        /// </summary>
        private bool _isChangingPanelOnTimer;
        /// <summary>
        /// Archive position read from the grid controller at a hard suspend; Unsuspend restores it
        /// once and then clears it.
        /// </summary>
        private DateTime? _suspendedArchivePosition;
        /// <summary>
        /// Snapshot of the first archive cell's player, taken when a cell is expanded under
        /// BreakConnectionInSuspend and read by PlayArchive when the cell collapses.
        /// </summary>
        private VideoPanelWidgetViewModel.PlayedArchiveInfo _playingArchiveInfo;
        
        /// <summary>
        /// Raises OnAlarmEvent for alarm events from the event source; OnEvent switches the panel
        /// in response.
        /// </summary>
        private VideoPanelEventsSubscriber VideoPanelEventsSubscriber { get; }
        
        public override bool Focusable { get; } = true;
        
        /// <summary>
        /// Auto-show timer configured from the profile's Times and the schedule options; its events
        /// select panels and report play state and CanPlay.
        /// </summary>
        private VideoPanelTimer VideoPanelTimer { get; }

        /// <summary>
        /// Catel model property with IEditableObject support turned off; it is the source of the
        /// one-way IsAdvancedOptions mapping.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        private IAppOptions AppOptions
        {
            get { return GetValue<IAppOptions>(AppOptionsProperty); }
            set { SetValue(AppOptionsProperty, value); }
        }

        /// <summary>
        /// Read-only, copied one way from AppOptions.AdvancedWidgetSettings, so it has no setter.
        /// </summary>
        [ViewModelToModel("AppOptions", "AdvancedWidgetSettings", Mode = ViewModelToModelMode.OneWay)]
        public bool IsAdvancedOptions
        {
            get { return GetValue<bool>(IsAdvancedOptionsProperty); }
        }

        public WidgetVideoPanelsTree WidgetVideoPanelsTree { get; }

        /// <summary>
        /// Exists only in edit mode: OnIsInEditModeChanged creates it on entry and destroys it and
        /// sets it to null on exit.
        /// </summary>
        public ChannelsViewModel ChannelsViewModel
        {
            get { return GetValue<ChannelsViewModel>(ChannelsViewModelProperty); }
            private set { SetValue(ChannelsViewModelProperty, value); }
        }

        /// <summary>
        /// Profile keyed by Widget.ID. The constructor creates it if it is missing, and
        /// OnSelectedProfileChanged looks it up again when the widget ID changes.
        /// </summary>
        public VideoPanelProfile SelectedProfile
        {
            get { return GetValue<VideoPanelProfile>(SelectedProfileProperty); }
            set { SetValue(SelectedProfileProperty, value); }
        }

        /// <summary>
        /// Toggled by OpenVideoPanelListCommand and forced open when edit mode starts; opening it
        /// expands the folders around the selected panel.
        /// </summary>
        public bool IsViewsListOpened
        {
            get { return GetValue<bool>(IsViewsListOpenedProperty); }
            private set { SetValue(IsViewsListOpenedProperty, value); }
        }

        /// <summary>
        /// Follows the timer's PlayChanged event and the play command, and is copied into
        /// Widget.Playing on every change.
        /// </summary>
        public bool PlayingVideoPanel
        {
            get { return GetValue<bool>(PlayingVideoPanelProperty); }

            private set { SetValue(PlayingVideoPanelProperty, value); }
        }

        /// <summary>
        /// Copied from VideoPanelTimer.CanPlay at construction, on the timer's CanPlayChanged event
        /// and on leaving edit mode.
        /// </summary>
        public bool CanPlay
        {
            get { return GetValue<bool>(CanPlayProperty); }
            set { SetValue(CanPlayProperty, value); }
        }

        /// <summary>
        /// Two-way mapping to the widget model, so the splitter width is stored with the widget.
        /// </summary>
        [ViewModelToModel("Widget", "ViewsListWidth")]
        public double ViewsListWidth
        {
            get { return GetValue<double>(ViewsListWidthProperty); }
            set { SetValue(ViewsListWidthProperty, value); }
        }

        [ViewModelToModel("Widget", "DeviceListWidth")]
        public double DeviceListWidth
        {
            get { return GetValue<double>(DeviceListWidthProperty); }
            set { SetValue(DeviceListWidthProperty, value); }
        }

        /// <summary>
        /// Tab flags for cells, events and auto-show; SelectHomeTab leaves only the cells tab open.
        /// </summary>
        public bool IsCellsOpened
        {
            get { return GetValue<bool>(IsCellsOpenedProperty); }
            set { SetValue(IsCellsOpenedProperty, value); }
        }

        public bool IsEventsOpened
        {
            get { return GetValue<bool>(IsEventsOpenedProperty); }
            set { SetValue(IsEventsOpenedProperty, value); }
        }

        public bool IsAutoOpened
        {
            get { return GetValue<bool>(IsAutoOpenedProperty); }
            set { SetValue(IsAutoOpenedProperty, value); }
        }

        /// <summary>
        /// Panel whose grid is shown. It is null after its panel is removed from the service, or
        /// while TryShowChannel shows a temporary panel.
        /// </summary>
        public VideoPanelItemViewModel SelectedVideoPanelItem
        {
            get { return GetValue<VideoPanelItemViewModel>(SelectedVideoPanelItemProperty); }
            set { SetValue(SelectedVideoPanelItemProperty, value); }
        }

        /// <summary>
        /// Can hold a folder or a panel; only a panel selection is passed on to
        /// SelectedVideoPanelItem.
        /// </summary>
        public WidgetVideoPanelsTreeItemViewModel SelectedTreeViewItem
        {
            get { return GetValue<WidgetVideoPanelsTreeItemViewModel>(SelectedTreeViewItemProperty); }
            set { SetValue(SelectedTreeViewItemProperty, value); }
        }

        
        /// <summary>
        /// Open view model for the shown panel; CloseCurrentVideoPanel unsubscribes from it and
        /// destroys it.
        /// </summary>
        public VideoPanelViewModel SelectedVideoPanelVm
        {
            get { return GetValue<VideoPanelViewModel>(SelectedVideoPanelVmProperty); }
            private set { SetValue(SelectedVideoPanelVmProperty, value); }
        }

        /// <summary>
        /// Editable panel name; OnPropertyChanged writes it into the selected panel's model.
        /// </summary>
        public string SelectedVideoPanelName
        {
            get { return GetValue<string>(SelectedVideoPanelNameProperty); }
            set { SetValue(SelectedVideoPanelNameProperty, value); }
        }

        /// <summary>
        /// Exists only in edit mode; the events tab's add commands forward to it.
        /// </summary>
        public VideoPanelEventsEditorViewModel VideoPanelEventsEditorViewModel
        {
            get { return GetValue<VideoPanelEventsEditorViewModel>(VideoPanelEventsEditorViewModelProperty); }
            private set { SetValue(VideoPanelEventsEditorViewModelProperty, value); }
        }

        public VideoPanelShowEditorViewModel VideoPanelShowEditorViewModel
        {
            get { return GetValue<VideoPanelShowEditorViewModel>(VideoPanelShowEditorViewModelProperty); }
            private set { SetValue(VideoPanelShowEditorViewModelProperty, value); }
        }

        private IVideoPanelService VideoPanelService { get; }

        /// <summary>
        /// Created with the widget model, and disposed in CloseAsync after its handler is removed.
        /// </summary>
        public VideoPanelFavoritesViewModel FavoritesViewModel { get; }

        private IHotKeysCommandsProvider HotKeysCommandsProvider { get; }
        
        public VideoPanelsTreeDropHandler VideoPanelsDropHandler { get; } = new();

        #region Commands

        public Command<VideoPanel> PinPanelCommand { get; }

        public Command<VideoPanel> UnpinPanelCommand { get; }

        public Command CreateNewVideoPanelCommand { get; }
        public Command CreateNewFolderCommand { get; }
        public Command DeleteFolderCommand { get; }
        public Command DeleteVideoPanelCommand { get; }
        public Command OpenVideoPanelListCommand { get; }
        public Command PlayVideoPanelCommand { get; }
        public Command ExpandAllCommand { get; }
        public Command CollapseAllCommand { get; }

        public Command<WidgetVideoPanelsTreeFolder> DeleteSpecificFolderCommand { get; }
        public Command<VideoPanelItemViewModel> DeleteSpecificVideoPanelCommand { get; }

        public Command CopyVideoPanelCommand { get; }
        public Command<VideoPanelItemViewModel> CopySpecificVideoPanelCommand { get; }
        public Command<VideoPanelItemViewModel> ClearSpecificVideoPanelCommand { get; }
        public Command OnTextBoxLostFocusCommand { get; }
        
        
        /// <summary>
        /// Connect command for the channel tree on the cells tab; adds a channel to the open panel.
        /// </summary>
        public Command<IServerChannel> AddChannelCommand { get; }
        /// <summary>По нажатию кнопки Add, добавляет выбранный в списке видеороликов в таблицу событий</summary>
        public Command<IServerChannel> AddChannelToEventsCommand { get; }
        /// <summary>По нажатию кнопки Add, добавляет выбранную метку на ролике в таблицу событий</summary>
        public Command<ICameraPin> AddPinToEventsCommand { get; }
        public Command<IServerChannel> RemoveChannelCommand { get; }
        public Command<WidgetVideoPanelsTreeItemViewModel> UpdateContextMenuCommands { get; }
        
        /// <summary>
        /// Private because they are handed only to ChannelsViewModel when edit mode starts.
        /// </summary>
        private Command<FolderStateInfo> CreateAppropriateViewCommand { get; }
        private Command<FolderStateInfo> AddFolderToViewCommand { get; }

        #endregion

        private IViewModelFactory ViewModelFactory { get; }
        private IDispatcherService DispatcherService { get; }
        private IVideoOptions VideoOptions { get; }
        private IDialogService DialogService { get; }
        private IVideoPanelProfilesService ProfilesService { get; }
        private IScheduleOptions ScheduleOptions { get; }

        /// <summary>
        /// Fails fast on null services. It builds the tree, commands and helpers, then subscribes
        /// to service, hotkey, event and timer notifications, and ends by loading the profile and
        /// configuring the timer.
        /// </summary>
        public VideoPanelWidgetViewModel(VideoPanelWidget widget, IVideoPanelService videoPanelService,
            IDialogService dialogService, IViewModelFactory viewModelFactory, IDispatcherService dispatcherService,
            VideoPanelTreeSynchronizer treeSynchronizer, IVideoOptions videoOptions, IGridControllerFactory gridControllerFactory,
            IHotKeysCommandsProvider hotKeysCommandsProvider, IEventSource eventSource, IVideoPanelProfilesService profilesService, IScheduleOptions scheduleOptions,
            IAppOptions appOptions, IWorkspaceService workspaceService) : base(widget)
        {
            if (treeSynchronizer == null)
                throw new ArgumentNullException(nameof(treeSynchronizer));
            if (gridControllerFactory == null) 
                throw new ArgumentNullException(nameof(gridControllerFactory));
            if (eventSource == null) 
                throw new ArgumentNullException(nameof(eventSource));
            VideoPanelService = videoPanelService ?? throw new ArgumentNullException(nameof(videoPanelService));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            VideoOptions = videoOptions ?? throw new ArgumentNullException(nameof(videoOptions));
            DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            HotKeysCommandsProvider = hotKeysCommandsProvider ?? throw new ArgumentNullException(nameof(hotKeysCommandsProvider));
            ProfilesService = profilesService ?? throw new ArgumentNullException(nameof(profilesService));
            ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));
            AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
            
            // Built from the widget, panel service, dispatcher and synchronizer;
            // ConstructTreeEnded restores the stored selection once the tree exists.
            WidgetVideoPanelsTree = new WidgetVideoPanelsTree(Widget, VideoPanelService, DispatcherService, treeSynchronizer);
            WidgetVideoPanelsTree.ConstructTreeEnded += WidgetVideoPanelsTreeOnConstructTreeEnded;
            FavoritesViewModel = ViewModelFactory.CreateViewModel<VideoPanelFavoritesViewModel>(Widget);

            PinPanelCommand = new Command<VideoPanel>(PinPanel, CanPinPanel);
            UnpinPanelCommand = new Command<VideoPanel>(UnpinPanel);

            CreateNewVideoPanelCommand = new Command(CreateNewVideoPanel);
            CreateNewFolderCommand = new Command(CreateNewFolder);
            DeleteVideoPanelCommand = new Command(DeleteSelectedVideoPanel, CanDeleteSelectedVideoPanel);
            DeleteFolderCommand = new Command(DeleteFolder, CanExecuteDeleteFolderCommand);

            CopyVideoPanelCommand = new Command(CopyVideoPanel, CanExecuteCopyVideoPanelCommand);
            
            OpenVideoPanelListCommand = new Command(OpenVideoPanelList);
            PlayVideoPanelCommand = new Command(PlayVideoPanel);

            DeleteSpecificFolderCommand = new Command<WidgetVideoPanelsTreeFolder>(ExecuteDeleteSpecificFolderCommand, CanExecuteDeleteSpecificFolderCommand);
            DeleteSpecificVideoPanelCommand = new Command<VideoPanelItemViewModel>(
                ExecuteDeleteSpecificVideoPanelCommand, CanExecuteDeleteSpecificVideoPanelCommand);
            CopySpecificVideoPanelCommand = new Command<VideoPanelItemViewModel>(ExecuteCopySpecificVideoPanelCommand);
            ClearSpecificVideoPanelCommand = new Command<VideoPanelItemViewModel>(ExecuteClearSpecificVideoPanelCommand, CanExecuteClearSpecificVideoPanelCommand);

            OnTextBoxLostFocusCommand = new Command(FixEmptyNameOnSelectedItem);
            // Ignores its argument and only re-evaluates the context menu commands' CanExecute.
            UpdateContextMenuCommands = new Command<WidgetVideoPanelsTreeItemViewModel>(_ => ExecuteUpdateContextMenuCommands());

            // The third argument is a localized string passed as the Catel command tag.
            AddChannelCommand = new Command<IServerChannel>(AddChannel, CanAddChannel, Global.Language.AddToView);
            // Always executable; the events editor decides what to do with the channel.
            AddChannelToEventsCommand = new Command<IServerChannel>(AddChannelToEvents, _ => true, Global.Language.AddToView);
            AddPinToEventsCommand = new Command<ICameraPin>(AddPinToEvents);
            RemoveChannelCommand = new Command<IServerChannel>(RemoveChannel, CanRemoveChannel, Global.Language.DeleteFromView);
            
            CreateAppropriateViewCommand = new Command<FolderStateInfo>(CreateAppropriateView, CanCreateAppropriateView, Global.Language.CreateAppropriateView);
            AddFolderToViewCommand = new Command<FolderStateInfo>(AddFolderToView, CanAddFolder, Global.Language.AddToView);
            
            ExpandAllCommand = new Command(ExecuteExpandAllCommand);
            CollapseAllCommand = new Command(ExecuteCollapseAllCommand);

            _selectionSyncManager = new SelectionSyncManager(SynchronizeTreeSelection, SynchronizeVideoPanelSelection);
            _gridController = gridControllerFactory.CreateSwitchingController();
            
            FavoritesViewModel.PropertyChanged += Favorites_PropertyChanged;
            ((INotifyCollectionChanged)VideoPanelService.VideoPanels).CollectionChanged += OnVideoPanelsCollectionChanged;
            HotKeysCommandsProvider.HotKeyPressed += OnHotKeyPressed;
            HotKeysCommandsProvider.HotKeyReleased += OnHotKeyReleased;
            
            VideoPanelEventsSubscriber = new VideoPanelEventsSubscriber(eventSource);
            VideoPanelEventsSubscriber.OnAlarmEvent += OnEvent;
            VideoPanelTimer = new VideoPanelTimer();
            VideoPanelTimer.ShowVideoPanel += SelectVideoPanel;
            VideoPanelTimer.PlayChanged += PlayingChanged;
            VideoPanelTimer.CanPlayChanged += VideoPanelTimerOnCanPlayChanged;

            // Finds or creates this widget's profile and feeds its Times to the timer before the
            // schedule is set and CanPlay is read.
            SelectedProfile = SelectOrAddProfile(Widget.ID);
            var times = SelectedProfile.Times;
            VideoPanelTimer.UpdateSettings(times); 
            VideoPanelTimer.SetSchedule(ScheduleOptions);
            CanPlay = CheckCanPlay;
            
            // Starts on the cells tab, so a selection change reopens the grid at once instead of
            // deferring it.
            SelectHomeTab();
                
            // Passes the current workspaces to the profiles service's CheckProfiles.
            ProfilesService.CheckProfiles(workspaceService.Workspaces);
        }

        private void VideoPanelTimerOnCanPlayChanged(object? sender, EventArgs e)
        {
            CanPlay = VideoPanelTimer.CanPlay;
        }

        /// <summary>
        /// Timer callback, marshalled to the dispatcher. In edit mode the timer's choice is
        /// ignored, and an unknown VideoPanelID falls back to the first tree item through
        /// FindVideoPanel.
        /// </summary>
        private void SelectVideoPanel(object? sender, VideoPanelAutoShowSettings settings)
        {
            DispatcherService.BeginInvokeIfRequired(() =>
            {
                _isChangingPanelOnTimer = true;
                if (!IsInEditMode)
                {
                    SelectedTreeViewItem = FindVideoPanel(settings.VideoPanelID);
                }

                _isChangingPanelOnTimer = false;
            });
        }

        private void PlayingChanged(object? sender, bool isPlay)
        {
            PlayingVideoPanel = isPlay;
        }

        /// <summary>
        /// Alarm callback on the dispatcher. It does nothing when the setting's schedule has no
        /// active time profile now, in edit mode, or when the setting has no VideoPanelID.
        /// </summary>
        private void OnEvent(VideoPanelDeviceSettings setting)
        {
            DispatcherService.BeginInvokeIfRequired(() =>
            {
                if (!CheckEventsActiveness(setting))
                    return;
            
                if (!IsInEditMode && !string.IsNullOrEmpty(setting.VideoPanelID))
                    SelectedTreeViewItem = FindVideoPanel(setting.VideoPanelID);
            });
        }

        /// <summary>
        /// Returns the profile for the ID, creating an empty one and adding it to
        /// ProfilesService.Profiles when FindProfileByID returns null.
        /// </summary>
        private VideoPanelProfile SelectOrAddProfile(string id)
        {
            var profile = ProfilesService.FindProfileByID(id);
            if (profile is null)
            {
                profile = new VideoPanelProfile(id);
                ProfilesService.Profiles.Add(profile);
            }

            return profile;
        }

        /// <summary>
        /// True when any time profile of the schedule named by setting.ScheduleID is active at the
        /// local current time.
        /// </summary>
        private bool CheckEventsActiveness(VideoPanelDeviceSettings setting)
        {
            return ScheduleOptions.FindSchedule(setting.ScheduleID).TimeProfiles.IsAnyOfProfilesActive(DateTime.Now);
        }
        
        /// <summary>
        /// Unlike SelectOrAddProfile it creates nothing, so an ID without a profile leaves
        /// SelectedProfile null; the subscriber receives the same profile.
        /// </summary>
        private void OnSelectedProfileChanged()
        {
            var profile = ProfilesService.FindProfileByID(Widget.ID);

            SelectedProfile = profile;
            VideoPanelEventsSubscriber.SelectedProfile = profile;
        }

        private void SelectHomeTab()
        {
            IsCellsOpened = true;
            IsEventsOpened = false;
            IsAutoOpened = false;
        }

        /// <summary>
        /// Re-resolves the profile when the widget's ID changes, before the base class handles the
        /// change.
        /// </summary>
        protected override void OnModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VideoPanelWidget.ID))
            {
                OnSelectedProfileChanged();
            }
            
            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Restores the stored selection after the tree is built: the tree selection falls back to
        /// the first item, and a matching panel item is marked selected, expanded and revealed by
        /// expanding its folders.
        /// </summary>
        private void WidgetVideoPanelsTreeOnConstructTreeEnded(object? sender, EventArgs eventArgs)
        {
            SelectedTreeViewItem = FindVideoPanel(Widget.SelectedVideoPanelID);
            
            var videoPanelViewModel = WidgetVideoPanelsTree.AllItems.FirstOrDefault(i => i.VideoPanel.ID == Widget.SelectedVideoPanelID);
            if (videoPanelViewModel is not null)
            {
                videoPanelViewModel.IsSelected = true;
                RecFolder(WidgetVideoPanelsTree.TreeItems, videoPanelViewModel);
                videoPanelViewModel.IsExpanded = true;
            }
        }

        /// <summary>
        /// Walks the root items and stops at the first root folder whose direct subfolder reports
        /// the item, or which holds it directly, expanding that folder. Example: root A holds
        /// folder B, which holds panel P. The nested overload expands B and returns true, so A is
        /// expanded and the loop stops. A panel at root level expands nothing.
        /// </summary>
        private static void RecFolder(ReadOnlyObservableCollection<WidgetVideoPanelsTreeItemViewModel> treeItems,
            VideoPanelItemViewModel videoPanelItemViewModel)
        {
            foreach (var items in treeItems)
            {
                if (items is WidgetVideoPanelsTreeFolder folder)
                    if (RecFolder(folder, videoPanelItemViewModel)
                        || folder.SubElements.Contains(videoPanelItemViewModel))
                    {
                        folder.Expand();
                        break;
                    }
            }
        }

        /// <summary>
        /// Recurses into each child folder and expands a direct child folder that contains the
        /// item. check becomes true only when a direct child folder of treeItems holds the item;
        /// the recursive result is not used.
        /// </summary>
        private static bool RecFolder(WidgetVideoPanelsTreeFolder treeItems,
            VideoPanelItemViewModel videoPanelItemViewModel)
        {
            bool check = false;
            foreach (var items in treeItems.SubElements)
            {
                if (items is WidgetVideoPanelsTreeFolder folder)
                {
                    RecFolder(folder, videoPanelItemViewModel);
                    if (folder.SubElements.Contains(videoPanelItemViewModel))
                    {
                        folder.Expand();
                        check = true;
                        break;
                    }
                }
            }

            return check;
        }

        /// <summary>
        /// When the selected panel is removed from the service, the selection is cleared so the
        /// grid does not keep showing a deleted panel.
        /// </summary>
        private void OnVideoPanelsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Панели добавляются через WidgetVideoPanelsTree
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    // For a Remove action OldItems is populated, so the null-forgiving access
                    // holds.
                    foreach (var removed in e.OldItems!.OfType<VideoPanel>())
                    {
                        if (SelectedVideoPanelItem?.VideoPanel.ID == removed.ID)
                        {
                            SelectedVideoPanelItem = null;
                        }
                    }

                    break;
            }
        }

        /// <summary>Выбирает предыдущий вид в списке избранных</summary>
        private void PreviousFavoriteVideoPanel()
        {
            if (FavoritesViewModel.Items.Count <= 0)
                return;
            
            int index = 0;
            
            if (SelectedVideoPanelItem is { IsFavorite: true })
            {
                var current = FavoritesViewModel.Items.FirstOrDefault(vp => vp.VideoPanelID == SelectedVideoPanelItem.VideoPanel.ID);
                index = Math.Max(0, FavoritesViewModel.Items.IndexOf(current!) - 1);
            }

            SetFavoriteVideoPanel(index);
        }

        /// <summary>Выбирает следующий вид в списке избранных</summary>
        private void NextFavoriteVideoPanel()
        {
            if (FavoritesViewModel.Items.Count <= 0)
                return;
            
            int index = 0;
            if (SelectedVideoPanelItem is { IsFavorite: true })
            {
                var current = FavoritesViewModel.Items.FirstOrDefault(vp => vp.VideoPanelID == SelectedVideoPanelItem.VideoPanel.ID);
                index = Math.Min(FavoritesViewModel.Items.Count - 1, FavoritesViewModel.Items.IndexOf(current!) + 1);
            }

            SetFavoriteVideoPanel(index);
        }

        /// <summary>
        /// Sets SelectedVideoPanelItem directly, not the tree item; FindVideoPanel falls back to
        /// the first tree item when the favorite's panel is not found.
        /// </summary>
        private void SetFavoriteVideoPanel(int index)
        {
            SelectedVideoPanelItem = FindVideoPanel(FavoritesViewModel.Items[index].VideoPanelID);
        }

        /// <summary>
        /// Overridable hook; maps the NextFavorite and PreviouslyFavorite hotkeys to favorites
        /// navigation and ignores other commands.
        /// </summary>
        protected virtual void OnHotKeyPressed(HotKeyEventArgs e)
        {
            if (e.CommandName == HotKeys.NextFavorite)
            {
                NextFavoriteVideoPanel();
            }
            else if (e.CommandName == HotKeys.PreviouslyFavorite)
            {
                PreviousFavoriteVideoPanel();
            }
        }

        /// <summary>
        /// Hotkeys are global, so only the widget in the active window reacts.
        /// </summary>
        private void OnHotKeyPressed(object? sender, HotKeyEventArgs e)
        {
            if (!IsWindowActive)
                return;
            OnHotKeyPressed(e);
        }

        protected virtual void OnHotKeyReleased(HotKeyEventArgs e)
        {
        }
        
        private void OnHotKeyReleased(object? sender, HotKeyEventArgs e)
        {
            if (!IsWindowActive)
                return;
            OnHotKeyReleased(e);
        }

        /// <summary>
        /// Context menu items are bound to shared commands, so their CanExecute is re-evaluated
        /// when the menu opens for a node.
        /// </summary>
        private void ExecuteUpdateContextMenuCommands()
        {
            ClearSpecificVideoPanelCommand.RaiseCanExecuteChanged();
            DeleteSpecificVideoPanelCommand.RaiseCanExecuteChanged();
        }
        
        /// <summary>
        /// Moves a favorites selection into the tree; the tree selection then reaches
        /// SelectedVideoPanelItem through OnPropertyChanged. A null selection leaves the tree
        /// untouched.
        /// </summary>
        private void Favorites_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VideoPanelFavoritesViewModel.SelectedFavoriteVideoPanelItem))
            {
                var selectedFavorite = FavoritesViewModel.SelectedFavoriteVideoPanelItem;
                if (selectedFavorite is not null)
                {
                    SelectedTreeViewItem = WidgetVideoPanelsTree.AllItems.FirstOrDefault(x => x.IsMatch(selectedFavorite.VideoPanel));
                }
            }
        }

        /// <summary>
        /// Replaces a blank or whitespace name with the item's unique name. It runs on text box
        /// focus loss, on an edit mode change and on close, so no item keeps an empty name.
        /// </summary>
        private void FixEmptyNameOnSelectedItem()
        {
            if (SelectedTreeViewItem is not null && string.IsNullOrWhiteSpace(SelectedTreeViewItem.Name))
            {
                SelectedTreeViewItem.Name = SelectedTreeViewItem.GetUniqueName();
            }
        }

        /// <summary>
        /// Commands are invalidated after the copy because the tree content changed and CanExecute
        /// results may differ.
        /// </summary>
        private void ExecuteCopySpecificVideoPanelCommand(VideoPanelItemViewModel? videoPanelItemViewModel)
        {
            if (videoPanelItemViewModel is null)
                return;
            WidgetVideoPanelsTree.CopyVideoPanel(videoPanelItemViewModel.VideoPanel);
            ViewModelCommandManager.InvalidateCommands(true);
        }

        /// <summary>
        /// async void, so every exception, including one from the dialog, is caught here and
        /// dropped. ConfigureAwait(true) resumes on the UI context before Clear runs.
        /// </summary>
        private async void ExecuteClearSpecificVideoPanelCommand(VideoPanelItemViewModel? videoPanelItemViewModel)
        {
            try
            {
                var videoPanel = videoPanelItemViewModel.VideoPanel;
                if (!await ShowConfirmClearVideoPanelDialogAsync(videoPanel).ConfigureAwait(true)) return;
                videoPanel.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Body text ends with the panel name in quotes and a question mark.
        /// </summary>
        private Task<bool> ShowConfirmClearVideoPanelDialogAsync(VideoPanel videoPanel)
        {
            return DialogService.ShowConfirmDialogAsync(this, Global.Language.ClearVideoPanelDialogTitleText, Global.Language.ClearVideoPanelDialogBodyText + " \"" + videoPanel.Name + "\"?");
        }

        /// <summary>
        /// Commands are invalidated after the attempt even when the user cancels or removal throws.
        /// </summary>
        private async void ExecuteDeleteSpecificVideoPanelCommand(VideoPanelItemViewModel? videoPanelItemViewModel)
        {
            if (videoPanelItemViewModel is null) return;
            try
            {
                var toDelete = videoPanelItemViewModel.VideoPanel;
                if (!await ShowConfirmDeleteVideoPanelAsync(toDelete).ConfigureAwait(true)) return;
                WidgetVideoPanelsTree.RemoveVideoPanel(toDelete);
            }
            catch (Exception)
            {
            }

            ViewModelCommandManager.InvalidateCommands(true);
        }
        
        /// <summary>
        /// Same flow as panel deletion; the folder and, per the dialog text, its panels are removed
        /// through the tree.
        /// </summary>
        private async void ExecuteDeleteSpecificFolderCommand(WidgetVideoPanelsTreeFolder? folderViewModel)
        {
            if (folderViewModel is null) return;
            try
            {
                if (!await ShowConfirmDeleteFolderDialogAsync(folderViewModel).ConfigureAwait(true)) return;
                WidgetVideoPanelsTree.RemoveFolder(folderViewModel);
            }
            catch (Exception)
            {
            }

            ViewModelCommandManager.InvalidateCommands(true);
        }

        /// <summary>
        /// Uses literal dialog texts, not Global.Language entries like the other confirmations.
        /// </summary>
        private Task<bool> ShowConfirmDeleteFolderDialogAsync(WidgetVideoPanelsTreeFolder folderViewModel)
        {
            return DialogService.ShowConfirmDialogAsync(this, "Удаление папки с видами", "Вы уверены что хотите удалить папку '" + folderViewModel.Name + "' и все виды, находящиеся в ней?");
        }

        /// <summary>
        /// Enabled only for a folder selection the tree allows to be removed.
        /// </summary>
        private bool CanExecuteDeleteFolderCommand()
        {
            return SelectedTreeViewItem is WidgetVideoPanelsTreeFolder folder && WidgetVideoPanelsTree.CanRemoveVideoPanelsFolder(folder);
        }

        /// <summary>
        /// A panel selection becomes null through the as cast, which
        /// ExecuteDeleteSpecificFolderCommand ignores.
        /// </summary>
        private void DeleteFolder()
        {
            ExecuteDeleteSpecificFolderCommand(SelectedTreeViewItem as WidgetVideoPanelsTreeFolder);
        }

        private bool CanExecuteDeleteSpecificVideoPanelCommand(VideoPanelItemViewModel? videoPanel)
        {
            return WidgetVideoPanelsTree.CanRemoveVideoPanel(videoPanel);
        }
        
        private bool CanExecuteDeleteSpecificFolderCommand(WidgetVideoPanelsTreeFolder? folder)
        {
            return WidgetVideoPanelsTree.CanRemoveVideoPanelsFolder(folder);
        }

        private bool CanExecuteClearSpecificVideoPanelCommand(VideoPanelItemViewModel? videoPanel)
        {
            return WidgetVideoPanelsTree.CanClearVideoPanel(videoPanel);
        }
        
        #region CreateNewFolder

        /// <summary>
        /// Invalidates commands because the new folder may change what the delete and copy commands
        /// can act on.
        /// </summary>
        private void CreateNewFolder()
        {
            WidgetVideoPanelsTree.CreateNewFolder();
            ViewModelCommandManager.InvalidateCommands(true);
        }

        /// <summary>
        /// Adds every enabled, addable channel in the folder subtree that the open panel does not
        /// already show. The null-forgiving access relies on CanAddFolder, which for a real folder
        /// is true only when CanAddChannel passed and therefore a panel is open.
        /// </summary>
        private void AddFolderToView(FolderStateInfo folder)
        {
            IReadOnlyList<IServerChannel> allActiveChannels = GetAllFolderActiveChannels(folder);
            SelectedVideoPanelVm!.TryAddAbsentChannelsToVideoPanel(allActiveChannels);
        }

        /// <summary>
        /// For a real folder, true only when at least one channel in its subtree passes
        /// CanAddActiveChannel.
        /// </summary>
        private bool CanAddFolder(FolderStateInfo folder)
        {
            if (folder == null)
                return true; // Чтобы было на дефолтном скину желтым
            
            return GetAllFolderActiveChannels(folder).Count > 0;
        }

        /// <summary>
        /// Flattens the folder with EnumerateAll, keeps only channels that pass CanAddActiveChannel
        /// and materializes the result so it can be counted and passed on.
        /// </summary>
        private IReadOnlyList<IServerChannel> GetAllFolderActiveChannels(FolderStateInfo folder)
        {
            return folder.EnumerateAll().OfType<IServerChannel>().Where(CanAddActiveChannel).ToList();
        }

        private bool CanAddActiveChannel(IServerChannel channel)
        {
            return CanAddChannel(channel) && channel.IsEnabled;
        }
        
        /// <summary>
        /// False with no channel or no open panel; otherwise the open panel decides, for example
        /// whether the channel fits.
        /// </summary>
        private bool CanAddChannel(IServerChannel? channel)
        {
            if (channel is null || SelectedVideoPanelVm is null)
            {
                return false;
            }

            return SelectedVideoPanelVm.CanAddChannelToVideoPanel(channel);
        }

        #endregion

        /// <summary>
        /// Checks the tree item, while CopyVideoPanel copies SelectedVideoPanelItem; a panel in the
        /// tree is synchronized into it by OnPropertyChanged.
        /// </summary>
        private bool CanExecuteCopyVideoPanelCommand()
        {
            return SelectedTreeViewItem is VideoPanelItemViewModel;
        }

        private void OpenVideoPanelList()
        {
            IsViewsListOpened = !IsViewsListOpened;
        }

        /// <summary>
        /// Toggles playback and resumes or pauses the timer to match; InitializeAsync calls it once
        /// to restore a widget saved while playing.
        /// </summary>
        private void PlayVideoPanel()
        {
            PlayingVideoPanel = !PlayingVideoPanel;
            if(PlayingVideoPanel)
                VideoPanelTimer.Continue();
            else
                VideoPanelTimer.Pause();
        }

        /// <summary>
        /// Stops the timer rather than pausing it, and clears the play flag, which is copied into
        /// Widget.Playing.
        /// </summary>
        private void StopVideoPanel()
        {
            VideoPanelTimer.Stop();
            PlayingVideoPanel = false;
        }

        /// <summary>
        /// Pins the panel to favorites and invalidates commands so pin and unpin availability
        /// refreshes.
        /// </summary>
        private void PinPanel(VideoPanel videoPanel)
        {
            WidgetVideoPanelsTree.PinPanel(videoPanel);
            ViewModelCommandManager.InvalidateCommands(true);
        }

        private void UnpinPanel(VideoPanel videoPanel)
        {
            WidgetVideoPanelsTree.UnpinPanel(videoPanel);
            ViewModelCommandManager.InvalidateCommands(true);
        }

        private bool CanPinPanel(VideoPanel? videoPanel)
        {
            return WidgetVideoPanelsTree.CanAddFavorite(videoPanel);
        }
        
        /// <summary>
        /// The null-forgiving access relies on CanAddChannel, which is false when no panel is open.
        /// </summary>
        private void AddChannel(IServerChannel channel)
        {
            SelectedVideoPanelVm!.TryAddChannelToVideoPanel(channel);
        }

        /// <summary>
        /// The events editor exists only in edit mode, which is when the events tab wires this
        /// command.
        /// </summary>
        private void AddChannelToEvents(IServerChannel channel)
        {
            VideoPanelEventsEditorViewModel.AddChannel(channel);
        }

        private void AddPinToEvents(ICameraPin pin)
        {
            VideoPanelEventsEditorViewModel.AddPin(pin);
        }

        /// <summary>
        /// The null-forgiving access relies on the command being wired only in edit mode with a
        /// panel open.
        /// </summary>
        private void RemoveChannel(IServerChannel channel)
        {
            SelectedVideoPanelVm!.RemoveChannelFromVideoPanel(channel);
        }
        
        private bool CanCreateAppropriateView(FolderStateInfo folder)
        {
            return HasAnyActiveChannels(folder);
        }

        /// <summary>
        /// Builds a new panel from a folder. It collects cells depth-first for enabled channels
        /// that pass CanAddChannelInUserListNoAdam, sizes a grid with CalcGrid, pads the list with
        /// empty cells up to the grid's CellCount, adds the panel to the service and selects it.
        /// </summary>
        private void CreateAppropriateView(FolderStateInfo folder)
        {
            List<VideoCell> cells = new();
            ProcessItems(folder.Items);
            var grid = CalcGrid(cells.Count);
            while (cells.Count < grid.CellCount)
            {
                cells.Add(VideoCell.Empty());
            }
            var videoPanel = new VideoPanel(folder.Name, cells, grid);
            VideoPanelService.AddVideoPanel(videoPanel);
            // FindVideoPanel falls back to the first tree item if the tree does not contain the
            // new panel.
            SelectedVideoPanelItem = FindVideoPanel(videoPanel.ID);
            return;

            void ProcessItems(IReadOnlyList<object> items)
            {
                foreach (var obj in items)
                {
                    switch (obj)
                    {
                        case FolderStateInfo folderStateInfo:
                        {
                            ProcessItems(folderStateInfo.Items);
                            break;
                        }

                        case IServerChannel channel:
                        {
                            if (channel.CanAddChannelInUserListNoAdam() && channel.IsEnabled)
                            {
                                cells.Add(new VideoCell(channel.Marker));
                                // Returns from the current level of ProcessItems once 256 cells
                                // are collected; 256 is the 16 by 16 grid limit that CalcGrid
                                // applies.
                                if (cells.Count >= 256) return;
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Short-circuit version of the collection in CreateAppropriateView with the same channel
        /// test: true at the first qualifying channel at any depth, false for a null folder.
        /// </summary>
        private static bool HasAnyActiveChannels(FolderStateInfo folder)
        {
            if (folder == null)
                return false;
            
            return AnyActiveChannel(folder.Items);

            static bool AnyActiveChannel(IReadOnlyList<object> items)
            {
                foreach (var item in items)
                {
                    switch (item)
                    {
                        case FolderStateInfo folder:
                        {
                            if (!AnyActiveChannel(folder.Items))
                                continue;
                            return true;
                        }

                        case IServerChannel channel:
                        {
                            if (channel.CanAddChannelInUserListNoAdam() && channel.IsEnabled)
                            {
                                return true;
                            }
                            break;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Grows the width and height by turns, width first, until their product covers the count,
        /// keeping width equal to height or one larger. Example: for 5 cells, 1×0, 2×1 and 2×2 fall
        /// short, and 3×2 = 6 stops, giving 3 by 2. For 4 cells the result is 2 by 2, and for 1 it
        /// is 1 by 1. Each side is capped at 16.
        /// </summary>
        private static CellGrid CalcGrid(int cellsCount)
        {
            var w = 0;
            var h = 0;
            do
            {
                w++;
                if (w * h >= cellsCount)
                    break;
                h++;
            } while (w * h < cellsCount);

            return new CellGrid(Math.Min(w, 16), Math.Min(h, 16));
        }

        #region TreeView

        /// <summary>
        /// Enabled only when the tree selection is a panel the tree allows to be removed.
        /// </summary>
        private bool CanDeleteSelectedVideoPanel()
        {
            return SelectedTreeViewItem is VideoPanelItemViewModel vp && WidgetVideoPanelsTree.CanRemoveVideoPanel(vp);
        }
        
        #endregion

        /// <summary>
        /// Validation runs immediately. Profile and selection are set, playback is restored and the
        /// panel is opened before the widget handler is attached, so this initial selection does
        /// not also trigger OnSelectedVideoPanelItemChanged.
        /// </summary>
        protected override Task InitializeAsync()
        {
            DeferValidationUntilFirstSaveCall = false;
            if (ProfilesService.FindProfileByID(Widget.ID) is not null)
            {
                OnSelectedProfileChanged();
            }
            
            SelectedTreeViewItem = FindVideoPanel(Widget.SelectedVideoPanelID);
            if (Widget.Playing)
                PlayVideoPanel();
            OpenSelectedVideoPanel();
            Widget.PropertyChanged += OnWidgetPropertyChanged;
            return base.InitializeAsync();
        }

        /// <summary>
        /// Keeps the tree in step with a changed stored ID, then reopens the grid. Unlike
        /// FindVideoPanel, this lookup has no fallback, so an unknown ID leaves the tree selection
        /// null.
        /// </summary>
        private void OnWidgetPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VideoPanelWidget.SelectedVideoPanelID))
            {
                var panel = WidgetVideoPanelsTree.FindPanelViewModel(Widget.SelectedVideoPanelID);
                if (panel != SelectedTreeViewItem)
                {
                    SelectedTreeViewItem = panel;
                }

                OnSelectedVideoPanelItemChanged();
            }
        }

        /// <summary>
        /// Returns the panel item with the ID or, failing that, the first tree item; it is null
        /// only when the tree has no items.
        /// </summary>
        private VideoPanelItemViewModel? FindVideoPanel(string? videoPanelID)
        {
            return WidgetVideoPanelsTree.FindPanelViewModel(videoPanelID) ?? WidgetVideoPanelsTree.AllItems.FirstOrDefault();
        }
        
        /// <summary>
        /// A user-driven change stops the auto-show timer. The panel's cell selection is cleared
        /// from the sync manager, and the grid is reopened now if the cells tab is visible,
        /// otherwise on the next switch to it.
        /// </summary>
        private void OnSelectedVideoPanelItemChanged()
        {
            if (!_isChangingPanelOnTimer)
                StopVideoPanel();
            
            _selectionSyncManager.PanelSelectedItem = null;
            if (IsCellsOpened)
            {
                CloseCurrentVideoPanel();
                OpenSelectedVideoPanel();
            }
            else
                _videoPanelNeedChange = true;
        }

        /// <summary>
        /// Creates a fresh view model for the selected panel's model on each open; nothing is
        /// opened without a selection.
        /// </summary>
        private void OpenSelectedVideoPanel()
        {
            if (SelectedVideoPanelItem is null) return;
            OpenVideoPanel(ViewModelFactory.CreateViewModel<VideoPanelViewModel>(SelectedVideoPanelItem.VideoPanel));
        }

        /// <summary>
        /// Must be paired with CloseCurrentVideoPanel, which unsubscribes the same three handlers.
        /// The grid's SetCellsAsync is started without awaiting, and decoding begins right after.
        /// </summary>
        private void OpenVideoPanel(VideoPanelViewModel panelVm)
        {
            SelectedVideoPanelVm = panelVm;
            SelectedVideoPanelVm.IsInEditMode = IsInEditMode;
            SelectedVideoPanelVm.IsWindowActive = IsWindowActive;
            _gridController.SetCellsAsync(SelectedVideoPanelVm.Cells);
            StartDecode(SelectedVideoPanelVm);
            SelectedVideoPanelVm.PropertyChanged += SelectedVideoPanel_PropertyChanged;
            SelectedVideoPanelVm.CellViewModelsCreated += SelectedVideoPanel_CellViewModelsCreated;
            SelectedVideoPanelVm.CellViewModelsRemoved += SelectedVideoPanel_CellViewModelsRemoved;
        }
        
        /// <summary>
        /// Unsubscribes before disposing. A blank name is fixed before ExitEditMode so the edit
        /// mode change sees a valid name. The grid controller's disposal is watched rather than
        /// awaited, and the open panel is closed last.
        /// </summary>
        protected override Task CloseAsync()
        {
            HotKeysCommandsProvider.HotKeyPressed -= OnHotKeyPressed;
            HotKeysCommandsProvider.HotKeyReleased -= OnHotKeyReleased;
            ((INotifyCollectionChanged)VideoPanelService.VideoPanels).CollectionChanged -= OnVideoPanelsCollectionChanged;
            FavoritesViewModel.PropertyChanged -= Favorites_PropertyChanged;
            FavoritesViewModel.Dispose();
            FixEmptyNameOnSelectedItem();
            Widget.PropertyChanged -= OnWidgetPropertyChanged;
            ExitEditMode();

            WidgetVideoPanelsTree.ConstructTreeEnded -= WidgetVideoPanelsTreeOnConstructTreeEnded;
            WidgetVideoPanelsTree.Dispose();
            VideoPanelTimer.ShowVideoPanel -= SelectVideoPanel;
            VideoPanelTimer.PlayChanged -= PlayingChanged;
            VideoPanelTimer.CanPlayChanged -= VideoPanelTimerOnCanPlayChanged;
            VideoPanelTimer.Dispose();
            VideoPanelEventsSubscriber.OnAlarmEvent -= OnEvent;
            VideoPanelEventsSubscriber.Dispose();
            TaskWatcher.Watch(_gridController.DisposeAsync(), "dispose grid controller in video panel failure");
            CloseCurrentVideoPanel();

            return base.CloseAsync();
        }

        /// <summary>
        /// Central reaction to this view model's property changes, run after the base class has
        /// handled them; each branch below keeps one related piece of state in step.
        /// </summary>
        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(SelectedVideoPanelItem))
            {
                // Selecting a panel updates the editable name, stores the ID in the widget (which
                // triggers the grid reopen through OnWidgetPropertyChanged) and highlights the
                // matching favorite.
                SelectedVideoPanelName = SelectedVideoPanelItem?.VideoPanel.Name;
                Widget.SelectedVideoPanelID = SelectedVideoPanelItem?.VideoPanel.ID;
                FavoritesViewModel.SelectedFavoriteVideoPanelItem = FavoritesViewModel.Items.FirstOrDefault(model => model.Match(SelectedVideoPanelItem?.VideoPanel));
            }
            else if (e.PropertyName == nameof(SelectedTreeViewItem))
            {
                // A folder selection leaves the shown panel unchanged; the delete commands are
                // re-evaluated in both cases.
                if (SelectedTreeViewItem is VideoPanelItemViewModel vp)
                {
                    if (!ReferenceEquals(SelectedVideoPanelItem, vp))
                        SelectedVideoPanelItem = vp;
                }
                
                DeleteVideoPanelCommand.RaiseCanExecuteChanged();
                DeleteFolderCommand.RaiseCanExecuteChanged();
            }
            else if (e.PropertyName == nameof(IsInEditMode))
            {
                FixEmptyNameOnSelectedItem();
                OnIsInEditModeChanged();
            }
            else if (e.PropertyName == nameof(IsWindowActive) && SelectedVideoPanelVm is not null)
            {
                SelectedVideoPanelVm.IsWindowActive = IsWindowActive;
            }
            else if (e.PropertyName == nameof(IsViewsListOpened))
            {
                // Openings forced by edit mode are not remembered, so leaving edit mode can
                // restore the earlier state.
                if (!IsInEditMode)
                    _viewsListWasOpened = IsViewsListOpened;
                if (IsViewsListOpened)
                {
                    RecFolder(WidgetVideoPanelsTree.TreeItems, SelectedVideoPanelItem);
                }
            }
            else if (e.PropertyName == nameof(SelectedVideoPanelName))
            {
                // Skips re-entrant writes, a missing selection and names with validation errors,
                // so an invalid name never reaches the model.
                if (_selfUpdating || SelectedVideoPanelItem is null|| HasErrors)
                    return;
                try
                {
                    _selfUpdating = true;
                    SelectedVideoPanelItem.VideoPanel.Name = SelectedVideoPanelName!;
                }
                finally
                {
                    _selfUpdating = false;
                }
            }
            else if (e.PropertyName == nameof(IsCellsOpened))
            {
                // Performs the panel switch deferred by OnSelectedVideoPanelItemChanged while the
                // cells tab was hidden.
                if (IsCellsOpened && _videoPanelNeedChange)
                {
                    CloseCurrentVideoPanel();
                    OpenSelectedVideoPanel();
                    _videoPanelNeedChange = false;
                }

                // Returning to the cells tab rewires the channel tree to add channels to the grid,
                // with no pin command.
                if (IsCellsOpened && ChannelsViewModel is not null)
                {
                    ChannelsViewModel.ChannelConnectCommand = AddChannelCommand;
                    ChannelsViewModel.PinConnectCommand = null;
                }
            }
            else if (e.PropertyName == nameof(PlayingVideoPanel))
            {
                Widget.Playing = PlayingVideoPanel;
            }
            else if (e.PropertyName == nameof(IsEventsOpened))
            {
                // The events tab rewires the channel tree to add channels and pins to the events
                // editor.
                if (IsEventsOpened)
                {
                    ChannelsViewModel.ChannelConnectCommand = AddChannelToEventsCommand;
                    ChannelsViewModel.PinConnectCommand = AddPinToEventsCommand;
                }
            }
        }

        /// <summary>
        /// Entering edit mode stops the timer, shows the views list, leaves the events tab and
        /// creates the channel tree and editors with their commands and handlers. Leaving edit mode
        /// returns to the home tab, re-reads CanPlay, destroys those view models after unhooking
        /// them and closes the list unless it was open before.
        /// </summary>
        private void OnIsInEditModeChanged()
        {
            if (SelectedVideoPanelVm is not null)
            {
                SelectedVideoPanelVm.IsInEditMode = IsInEditMode;
            }
            
            SelectedVideoPanelName = SelectedVideoPanelItem?.VideoPanel.Name;
            if (IsInEditMode)
            {
                StopVideoPanel();
                IsViewsListOpened = true;
                IsEventsOpened = false;
                ChannelsViewModel = ViewModelFactory.CreateViewModel<ChannelsViewModel>();
                ChannelsViewModel.ChannelConnectCommand = AddChannelCommand;
                ChannelsViewModel.ChannelDisconnectCommand = RemoveChannelCommand;
                ChannelsViewModel.CreateAppropriateViewCommand = CreateAppropriateViewCommand;
                ChannelsViewModel.AddFolderToViewCommand = AddFolderToViewCommand;
                ChannelsViewModel.PropertyChanged += ChannelsTree_PropertyChanged;
                ChannelsViewModel.VideoCellVmDropped += ChannelsTree_VideoCellDropped;
                VideoPanelEventsEditorViewModel = ViewModelFactory.CreateViewModel<VideoPanelEventsEditorViewModel>(Widget);
                VideoPanelShowEditorViewModel = ViewModelFactory.CreateViewModel<VideoPanelShowEditorViewModel>(Widget);
            }
            else
            {
                SelectHomeTab();

                CanPlay = CheckCanPlay;
                
                if (ChannelsViewModel is not null)
                {
                    ChannelsViewModel.PropertyChanged -= ChannelsTree_PropertyChanged;
                    ChannelsViewModel.VideoCellVmDropped -= ChannelsTree_VideoCellDropped;
                    CatelViewModelHelper.Destroy(ChannelsViewModel);
                    ChannelsViewModel = null;
                }
            
                VideoPanelEventsEditorViewModel?.Let(CatelViewModelHelper.Destroy);
                VideoPanelEventsEditorViewModel = null;
                VideoPanelShowEditorViewModel?.Let(CatelViewModelHelper.Destroy);
                VideoPanelShowEditorViewModel = null;

                if (!_viewsListWasOpened)
                    IsViewsListOpened = false;
            }
        }

        private bool CheckCanPlay => VideoPanelTimer.CanPlay;

        /// <summary>
        /// Checks the selected panel's model cells by Marker, so a temporary panel from
        /// TryShowChannel, which has no SelectedVideoPanelItem, never allows removal.
        /// </summary>
        private bool CanRemoveChannel(IServerChannel channel)
        {
            if (channel is null || SelectedVideoPanelItem is null)
            {
                return false;
            }

            return SelectedVideoPanelItem.VideoPanel.Cells.Any(i => i.Marker == channel.Marker);
        }

        /// <summary>
        /// A cell dragged from the grid onto the channel tree is removed from the open panel.
        /// </summary>
        private void ChannelsTree_VideoCellDropped(object sender, VideoCellBaseViewModel cellVm)
        {
            SelectedVideoPanelVm.RemoveCell(cellVm);
        }

        /// <summary>
        /// Each removal is started without awaiting; TaskWatcher observes failures under the given
        /// message.
        /// </summary>
        private void SelectedVideoPanel_CellViewModelsRemoved(object? sender, IReadOnlyList<VideoCellBaseViewModel> cells)
        {
            foreach (var cell in cells)
            {
                TaskWatcher.Watch(_gridController.RemoveCellAsync(cell), "remove cell async failed");
            }
        }
        
        private void SelectedVideoPanel_CellViewModelsCreated(object? sender, IReadOnlyList<VideoCellBaseViewModel> cells)
        {
            _gridController.AddCells(cells);
        }
        
        /// <summary>
        /// Does nothing when no panel is open; otherwise detaches the handlers OpenVideoPanel
        /// attached before destroying the view model.
        /// </summary>
        private void CloseCurrentVideoPanel()
        {
            if (SelectedVideoPanelVm is null) return;
            SelectedVideoPanelVm.PropertyChanged -= SelectedVideoPanel_PropertyChanged;
            SelectedVideoPanelVm.CellViewModelsCreated -= SelectedVideoPanel_CellViewModelsCreated;
            SelectedVideoPanelVm.CellViewModelsRemoved -= SelectedVideoPanel_CellViewModelsRemoved;

            CatelViewModelHelper.Destroy(SelectedVideoPanelVm);
            SelectedVideoPanelVm = null;
        }

        /// <summary>
        /// Copies SelectedVideoPanelItem; a null item is ignored by
        /// ExecuteCopySpecificVideoPanelCommand.
        /// </summary>
        private void CopyVideoPanel()
        {
            ExecuteCopySpecificVideoPanelCommand(SelectedVideoPanelItem);
        }
        
        private void CreateNewVideoPanel()
        {
            WidgetVideoPanelsTree.CreateNewVideoPanel();
            ViewModelCommandManager.InvalidateCommands(true);
        }

        /// <summary>
        /// Deletes SelectedVideoPanelItem with the same confirmation as the context menu command.
        /// </summary>
        private void DeleteSelectedVideoPanel()
        {
            ExecuteDeleteSpecificVideoPanelCommand(SelectedVideoPanelItem);
        }

        /// <summary>
        /// Body text ends with the panel name in quotes and a question mark.
        /// </summary>
        private Task<bool> ShowConfirmDeleteVideoPanelAsync(VideoPanel toDelete)
        {
            return DialogService.ShowConfirmDialogAsync(this, Global.Language.DeleteViewDialogTitleText, Global.Language.DeleteViewDialogBodyText + " \"" + toDelete.Name + "\"?");
        }

        #region ChannelsTreeView

        /// <summary>
        /// Forwards the channel tree selection to the sync manager, which can select the matching
        /// grid cell.
        /// </summary>
        private void ChannelsTree_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ChannelsViewModel.SelectedItem))
            {
                _selectionSyncManager.ChannelSelectedItem = ChannelsViewModel.SelectedItem;
            }
        }

        #endregion

        /// <summary>
        /// Reacts to the open panel. A cell selection is forwarded to the sync manager and
        /// refreshes RemoveChannel's CanExecute. Expanding a cell stops decoding the other cells
        /// and, under BreakConnectionInSuspend, also snapshots the archive state and narrows the
        /// grid to that cell. Collapsing restores all cells and decoding, and replays the archive
        /// under that option. A backup archive change pauses the first archive cell's player.
        /// </summary>
        private void SelectedVideoPanel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VideoPanelViewModel.SelectedVideoCell))
            {
                _selectionSyncManager.PanelSelectedItem = SelectedVideoPanelVm.SelectedVideoCell?.VideoCell;
                RemoveChannelCommand.RaiseCanExecuteChanged();
            }
            else if (e.PropertyName == nameof(VideoPanelViewModel.ExpandedCell))
            {
                var videoPanel = (VideoPanelViewModel)sender;
                if (videoPanel.ExpandedCell is not null)
                {
                    if (VideoOptions.BreakConnectionInSuspend)
                    {
                        _playingArchiveInfo = GetInfoPlayingArchive(videoPanel);
                        StopDecode(videoPanel);
                        _gridController.SetCellsAsync(new List<VideoCellBaseViewModel> { videoPanel.ExpandedCell });
                    }
                    else
                    {
                        StopDecode(videoPanel);
                    }
                }
                else
                {
                    if (VideoOptions.BreakConnectionInSuspend)
                    {
                        _gridController.SetCellsAsync(videoPanel.Cells);
                        StartDecode(videoPanel);
                        // Runs on the thread pool after the grid is refilled; PlayArchive waits
                        // half a second before resuming the player.
                        Task.Run(() => PlayArchive(videoPanel));
                    }
                    else
                    {
                        StartDecode(videoPanel);
                    }
                }
            }
            else if (e.PropertyName == nameof(VideoPanelViewModel.BackupArchiveViewModel))
            {
                var archiveVideoCellViewModel = ((VideoPanelViewModel)sender).Cells.OfType<ArchiveVideoCellViewModel>().FirstOrDefault();
                archiveVideoCellViewModel?.ArchivePlayer?.Pause();
            }
        }

        /// <summary>
        /// Resumes the first archive cell's player only if a snapshot exists and it was playing, in
        /// the direction the snapshot recorded. The 0.5 second delay comes before the call.
        /// </summary>
        private async Task PlayArchive(VideoPanelBaseViewModel videoPanel)
        {
            var archiveVideoCellViewModel = videoPanel.Cells.OfType<ArchiveVideoCellViewModel>().FirstOrDefault();
            var player = archiveVideoCellViewModel?.ArchivePlayer;
            if (player is null || _playingArchiveInfo is null)
                return;
            
            if (!_playingArchiveInfo.IsPlaying)
                return;

            await Task.Delay(TimeSpan.FromSeconds(0.5));
            if (_playingArchiveInfo.IsForwardDirection)
            {
                player.Play();
            }
            else
            {
                player.PlayBackward();
            }
        }

        /// <summary>
        /// Returns null when the panel has no archive cell or its player is null, which makes
        /// PlayArchive skip.
        /// </summary>
        private static PlayedArchiveInfo? GetInfoPlayingArchive(VideoPanelBaseViewModel videoPanel)
        {
            var player = videoPanel.Cells.OfType<ArchiveVideoCellViewModel>().FirstOrDefault()?.ArchivePlayer;
            if (player is null)
                return null;
            return new PlayedArchiveInfo
            {
                IsPlaying = player.IsPlaying,
                Position = player.Position,
                IsForwardDirection = player.IsForwardDirection
            };
        }

        /// <summary>
        /// Only live cells (VideoCellViewModel) are started; other cell types are left alone.
        /// </summary>
        private static void StartDecode(VideoPanelViewModel videoPanel)
        {
            foreach (var cell in videoPanel.Cells.OfType<VideoCellViewModel>())
            {
                cell.StartDecode();
            }
        }

        /// <summary>
        /// Cells are compared with the expanded cell by channel, so every cell showing the expanded
        /// channel keeps decoding. With nothing expanded, the comparison is against null.
        /// </summary>
        private static void StopDecode(VideoPanelViewModel videoPanel)
        {
            var window = videoPanel.ExpandedCell?.Channel;
            foreach (var cell in videoPanel.Cells.OfType<VideoCellViewModel>())
            {
                if (cell.Channel != window)
                {
                    cell.StopDecode();
                }
            }
        }

        /// <summary>
        /// A tree channel selects the first grid cell with the same Marker; any other node, or a
        /// channel not in the grid, clears the cell selection.
        /// </summary>
        private void SynchronizeVideoPanelSelection(TreeObjectViewModel? treeObjectViewModel)
        {
            VideoCellBaseViewModel? videoCell = null;
            if (treeObjectViewModel is TreeChannelViewModel channelViewModel)
            {
                videoCell = SelectedVideoPanelVm.Cells.FirstOrDefault(c => c.Marker == channelViewModel.Channel.Marker);
            }

            SelectedVideoPanelVm.SelectedVideoCell = videoCell;
        }

        /// <summary>
        /// Does nothing outside edit mode, where ChannelsViewModel is null; a null cell passes a
        /// null marker.
        /// </summary>
        private void SynchronizeTreeSelection(IMarked? videoCell)
        {
            ChannelsViewModel?.SelectChannel(videoCell?.Marker);
        }
        
        private void ExecuteCollapseAllCommand()
        {
            WidgetVideoPanelsTree.CollapseAll();
        }

        private void ExecuteExpandAllCommand()
        {
            WidgetVideoPanelsTree.ExpandAll();
        }

        /// <summary>
        /// Hard suspend stores the archive position and empties the grid so the connections are
        /// dropped; otherwise the grid controller suspends itself.
        /// </summary>
        protected override void Suspend()
        {
            base.Suspend();
            if (VideoOptions.BreakConnectionInSuspend)
            {
                _isCellsHardSuspended = true;
                _suspendedArchivePosition = _gridController.ArchivePosition;
                _gridController.SetCellsAsync(Array.Empty<VideoCellBaseViewModel>());
            }
            else
            {
                _gridController.Suspend();
            }
        }

        /// <summary>
        /// After a hard suspend it refills the grid, restores the stored archive position once, and
        /// stops decoding the other cells again if a cell is expanded, because refilling restored
        /// every cell. The base Unsuspend runs last.
        /// </summary>
        protected override void Unsuspend()
        {
            if (_isCellsHardSuspended)
            {
                _isCellsHardSuspended = false;
                if (SelectedVideoPanelVm is not null)
                    _gridController.SetCellsAsync(SelectedVideoPanelVm.Cells);
                
                if (_suspendedArchivePosition.HasValue)
                {
                    _gridController.SetArchivePosition(_suspendedArchivePosition.Value);
                    _suspendedArchivePosition = null;
                }

                if (SelectedVideoPanelVm?.ExpandedCell is not null)
                {
                    StopDecode(SelectedVideoPanelVm);
                }
            }
            else
            {
                _gridController.Unsuspend();
            }
            
            base.Unsuspend();
        }

        /// <summary>
        /// посмотреть канал в видеокадре и выделить его панель в дереве
        /// если канала в видеопанели нет, то создается временная видеопанель с этим каналом
        /// </summary>
        /// <param name="channel">канал</param>
        /// <param name="viewName">имя временной видеопанели</param>
        /// <returns>успешно ли, если канал уже есть, то тоже успех</returns>
        public bool TryShowChannel(IServerChannel? channel, string? viewName = null)
        {
            // Builds a 1 by 1 panel that is not added to the service. It closes the current panel
            // first and then clears the tree and panel selections. Any reopen triggered by the
            // cleared widget ID finds no selected item and opens nothing, and only then is the
            // temporary view model opened.
            if (channel is null)
            {
                return false;
            }
            
            var videoPanel = VideoPanelFactory.CreateEmptyPanel(viewName ?? channel.Name, 1, 1);
            if(!videoPanel.InsertCell(channel, out _))
                return false;
            var vm = ViewModelFactory.CreateViewModel<VideoPanelViewModel>(videoPanel);
            CloseCurrentVideoPanel();
            
            SelectedTreeViewItem = null;
            SelectedVideoPanelItem = null;
            SelectedVideoPanelVm = vm;
            SelectedVideoPanelName = string.Empty;
            OpenVideoPanel(vm);

            return true;
        }

        /// <summary>
        /// Only favorites items are accepted, shown with an insert adorner and allowing copy or
        /// move.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            if(dropInfo.Data is VideoPanelFavoritesItemViewModel)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
            }
        }

        /// <summary>
        /// A favorite dropped onto another favorite is passed to FavoritesViewModel.OnDragDropTo;
        /// drops elsewhere do nothing.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data is VideoPanelFavoritesItemViewModel videoPanelFavorite)
            {
                if (dropInfo.TargetItem is VideoPanelFavoritesItemViewModel favorite)
                {
                    FavoritesViewModel.OnDragDropTo(videoPanelFavorite, favorite);
                }
            }
        }

        #region Properties
        
        /// <summary>
        /// Catel property registrations backing the GetValue and SetValue calls above; the last
        /// argument is the default value.
        /// </summary>
        public static readonly PropertyData SelectedVideoPanelItemProperty = RegisterProperty(nameof(SelectedVideoPanelItem),
            typeof(VideoPanelItemViewModel),null);
        
        public static readonly PropertyData SelectedVideoPanelNameProperty = RegisterProperty(nameof(SelectedVideoPanelName),
            typeof(string),null);

        public static readonly PropertyData SelectedVideoPanelVmProperty = RegisterProperty(nameof(SelectedVideoPanelVm),
            typeof(VideoPanelViewModel), null);

        public static readonly PropertyData ChannelsViewModelProperty = RegisterProperty(nameof(ChannelsViewModel), typeof(ChannelsViewModel));

        public static readonly PropertyData IsViewsListOpenedProperty = RegisterProperty(nameof(IsViewsListOpened), typeof(bool), false);

        public static readonly PropertyData ViewsListWidthProperty = RegisterProperty(nameof(ViewsListWidth), typeof(double), null);

        public static readonly PropertyData SelectedTreeViewItemProperty = RegisterProperty(nameof(SelectedTreeViewItem), typeof(WidgetVideoPanelsTreeItemViewModel), null);

        public static readonly PropertyData DeviceListWidthProperty = RegisterProperty(nameof(DeviceListWidth), typeof(double), null);

        public static readonly PropertyData PlayingVideoPanelProperty = RegisterProperty(nameof(PlayingVideoPanel), typeof(bool), false);
       
        public static readonly PropertyData CanPlayProperty = RegisterProperty(nameof(CanPlay), typeof(bool), false);
        
        public static readonly PropertyData IsCellsOpenedProperty = RegisterProperty(nameof(IsCellsOpened), typeof(bool), false);
        
        public static readonly PropertyData IsEventsOpenedProperty = RegisterProperty(nameof(IsEventsOpened), typeof(bool), false);
        
        public static readonly PropertyData IsAutoOpenedProperty = RegisterProperty(nameof(IsAutoOpened), typeof(bool), false);

        public static readonly PropertyData VideoPanelEventsEditorViewModelProperty = RegisterProperty(nameof(VideoPanelEventsEditorViewModel), typeof(VideoPanelEventsEditorViewModel), null);
        
        public static readonly PropertyData VideoPanelShowEditorViewModelProperty = RegisterProperty(nameof(VideoPanelShowEditorViewModel), typeof(VideoPanelShowEditorViewModel), null);
        
        public static readonly PropertyData SelectedProfileProperty = RegisterProperty(nameof(SelectedProfile), typeof(VideoPanelProfile), null);
        
        public static readonly PropertyData IsAdvancedOptionsProperty = RegisterProperty(nameof(IsAdvancedOptions),
            typeof(bool), false);
        
        public static readonly PropertyData AppOptionsProperty = RegisterProperty(nameof(AppOptions), typeof(IAppOptions), null);
        
        #endregion

        /// <summary>
        /// Archive player state captured before a cell expands, so playback can be resumed in the
        /// same direction after the grid is refilled.
        /// </summary>
        private class PlayedArchiveInfo
        {
            public bool IsPlaying { get; set; }

            public DateTime Position { get; set; }
            
            public bool IsForwardDirection { get; set; }
        }
    }
}
