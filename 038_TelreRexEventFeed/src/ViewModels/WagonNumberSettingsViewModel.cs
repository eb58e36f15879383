/*
 * Edits the settings of a wagon-number recognition event feed. It exposes the feed's channel list,
 * event-count limit and setup flag. Channels are added and removed through commands driven by a
 * channel tree (ChannelsViewModel), and by drag-and-drop to and from the panel list. Catel's Model
 * and ViewModelToModel attributes map properties onto the IEventFeed and the widget. Selections in
 * the tree and the panel are kept in step through a SelectionSyncManager. InitializeAsync creates
 * the child tree view model and subscribes to analytics link changes, and CloseAsync undoes both,
 * so the two calls must stay paired.
 */
using Catel.Collections;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelreRex.EventFeed.ViewModels
{
    public class WagonNumberSettingsViewModel : ViewModelBase, IDropTarget, IDragSource
    {
        #region Fields

        /// <summary>
        /// Catel property registrations backing the wrapped properties below; each lambda names the
        /// property it backs, so a renamed property needs its registration updated too.
        /// </summary>
        public static readonly PropertyData WagonNumberRecognitionProperty = RegisterProperty<WagonNumberSettingsViewModel, IEventFeed>(_ => _.WagonNumberRecognition);

        public static readonly PropertyData ChannelsViewModelProperty = RegisterProperty<WagonNumberSettingsViewModel, ChannelsViewModel>(_ => _.ChannelsViewModel);

        public static readonly PropertyData ChannelsProperty = RegisterProperty<WagonNumberSettingsViewModel, ReadOnlyObservableCollection<TrackedAnalyticsChannel>>(_ => _.Channels);

        public static readonly PropertyData SelectedChannelProperty = RegisterProperty<WagonNumberSettingsViewModel, TrackedAnalyticsChannel>(_ => _.SelectedChannel);

        public static readonly PropertyData MaxEventCountProperty = RegisterProperty<WagonNumberSettingsViewModel, int>(_ => _.MaxEventCount);

        public static readonly PropertyData IsSetupProperty = RegisterProperty<WagonNumberSettingsViewModel, bool>(_ => _.IsSetup);

        public static readonly PropertyData WidgetProperty = RegisterProperty<WagonNumberSettingsViewModel, WagonNumberWidget>(_ => _.Widget);

        public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<WagonNumberSettingsViewModel, double>(_ => _.DeviceListWidth);

        /// <summary>
        /// Defaults to true, so the view treats analytics as connected until InitializeAsync first
        /// calls UpdateAnalyticsStatus.
        /// </summary>
        public static readonly PropertyData IsAnyAnalyticsConnectedProperty =
            RegisterProperty<WagonNumberSettingsViewModel, bool>(_ => _.IsAnyAnalyticsConnected, true);

        #endregion /Fields

        #region Properties

        /// <summary>
        /// Declared as a model so DeviceListWidth can map onto it; with SupportIEditableObject off,
        /// Catel does not call BeginEdit or CancelEdit on the widget.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public WagonNumberWidget Widget
        {
            get { return GetValue<WagonNumberWidget>(WidgetProperty); }
            set { SetValue(WidgetProperty, value); }
        }

        /// <summary>
        /// Reads and writes the widget's member of the same name through the model mapping, so the
        /// list width is stored on the widget.
        /// </summary>
        [ViewModelToModel(nameof(Widget))]
        public double DeviceListWidth
        {
            get { return GetValue<double>(DeviceListWidthProperty); }
            set { SetValue(DeviceListWidthProperty, value); }
        }

        /// <summary>
        /// Private model that MaxEventCount, IsSetup and Channels map onto by name; the commands
        /// also call the feed directly.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        private IEventFeed WagonNumberRecognition
        {
            get { return GetValue<IEventFeed>(WagonNumberRecognitionProperty); }
            set { SetValue(WagonNumberRecognitionProperty, value); }
        }

        public ChannelsViewModel ChannelsViewModel
        {
            get { return GetValue<ChannelsViewModel>(ChannelsViewModelProperty); }
            private set { SetValue(ChannelsViewModelProperty, value); }
        }

        private IViewModelFactory ViewModelFactory { get; }

        private IAnalyticsLinkService AnalyticsLinkService { get; }

        /// <summary>
        /// Sits between the two selections: OnPropertyChanged passes it the panel selection and
        /// ChannelsViewModel_PropertyChanged passes it the tree selection, and it calls back into
        /// the two Synchronize methods given in the constructor.
        /// </summary>
        private readonly SelectionSyncManager _selectionSyncManager;

        public Command<TrackedAnalyticsChannel> RemoveChannelCommand { get; }

        public Command<IServerChannel> AddChannelCommand { get; }

        public Command<IServerChannel> RemoveServerChannelCommand { get; }

        public Command AddAllAnalyzableChannelCommand { get; }

        public Command RemoveAllChannelsCommand { get; }

        /// <summary>
        /// Module whose analyzable channels AddAllAnalyzableChannels adds; UpdateAnalyticsStatus
        /// passes AnalyticsModules.WagonRecognition directly instead of reading this property.
        /// </summary>
        private AnalyticsModule AnalyticsModule { get; } = AnalyticsModules.WagonRecognition;

        public TrackedAnalyticsChannel SelectedChannel
        {
            get { return GetValue<TrackedAnalyticsChannel>(SelectedChannelProperty); }
            set { SetValue(SelectedChannelProperty, value); }
        }

        /// <summary>
        /// Lower and upper limits offered to the view for MaxEventCount; nothing in this class
        /// clamps the value against them.
        /// </summary>
        public int MinBoundEventCount { get; }

        public int MaxBoundEventCount { get; }

        [ViewModelToModel(nameof(WagonNumberRecognition))]
        public int MaxEventCount
        {
            get { return GetValue<int>(MaxEventCountProperty); }
            set { SetValue(MaxEventCountProperty, value); }
        }

        public bool IsAnyAnalyticsConnected
        {
            get { return GetValue<bool>(IsAnyAnalyticsConnectedProperty); }
            private set { SetValue(IsAnyAnalyticsConnectedProperty, value); }
        }

        /// <summary>
        /// Has no setter; its value is filled in from the feed's IsSetup by the model mapping.
        /// </summary>
        [ViewModelToModel(nameof(WagonNumberRecognition))]
        public bool IsSetup
        {
            get { return GetValue<bool>(IsSetupProperty); }
        }

        /// <summary>
        /// Mapped copy of the feed's channels; FindChannel and CanAddChannelForTree search this
        /// collection, while CanRemoveChannelForTree queries WagonNumberRecognition.Channels
        /// directly.
        /// </summary>
        [ViewModelToModel(nameof(WagonNumberRecognition))]
        public ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels
        {
            get { return GetValue<ReadOnlyObservableCollection<TrackedAnalyticsChannel>>(ChannelsProperty); }
        }

        #endregion /Properties

        #region Constructors

        public WagonNumberSettingsViewModel(IEventFeed faceRecognition, IViewModelFactory viewModelFactory, IAnalyticsLinkService analyticsLinkService)
        {
            // Each dependency is checked, and a null argument throws ArgumentNullException before
            // any command is built.
            WagonNumberRecognition = faceRecognition ?? throw new ArgumentNullException(nameof(faceRecognition));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));

            // The first callback moves the tree selection to a panel item; the second moves the
            // panel selection to a tree node.
            _selectionSyncManager = new SelectionSyncManager(SynchronizeTreeSelection, SynchronizeVideoPanelSelection);

            AddChannelCommand = new Command<IServerChannel>(AddChannel, CanAddChannelForTree, Global.Language.AddToEventFeed);

            RemoveChannelCommand = new Command<TrackedAnalyticsChannel>(RemoveChannel);

            RemoveAllChannelsCommand = new Command(RemoveAllChannels, CanRemoveAllChannels);

            RemoveServerChannelCommand = new Command<IServerChannel>(RemoveServerChannel, CanRemoveChannelForTree, Global.Language.DeleteFromEventFeed);
            AddAllAnalyzableChannelCommand = new Command(AddAllAnalyzableChannels);

            MinBoundEventCount = 10;
            // Upper bound is 300 in a 64-bit process and 100 in a 32-bit one, with 10 as the lower
            // bound in both.
            MaxBoundEventCount = Environment.Is64BitProcess ? 300 : 100;
        }

        #endregion

        /// <summary>
        /// Remove-all is enabled only while the feed reports IsSetup.
        /// </summary>
        private bool CanRemoveAllChannels()
        {
            return WagonNumberRecognition.IsSetup;
        }

        private void RemoveAllChannels()
        {
            WagonNumberRecognition.RemoveAllChannels();
        }

        private void AddAllAnalyzableChannels()
        {
            WagonNumberRecognition.AddAnalyticsChannelsByType(AnalyticsModule);
        }

        /// <summary>
        /// A null panel item passes a null marker, which clears or resets the tree selection as
        /// ChannelsViewModel decides.
        /// </summary>
        private void SynchronizeTreeSelection(IMarked channel)
        {
            ChannelsViewModel.SelectChannel(channel?.Marker);
            ChannelsViewModel.ChannelDisconnectCommand.CanExecute(channel);
            ChannelsViewModel.ChannelConnectCommand.CanExecute(channel);
        }

        /// <summary>
        /// Folder nodes, and channels the feed doesn't track, leave channel null, so
        /// SelectedChannel is cleared. Setting SelectedChannel raises OnPropertyChanged, which
        /// hands the value back to the sync manager.
        /// </summary>
        private void SynchronizeVideoPanelSelection(TreeObjectViewModel treeObjectViewModel)
        {
            TrackedAnalyticsChannel? channel = null;
            if (treeObjectViewModel is TreeChannelViewModel treeChannelViewModel)
            {
                channel = FindChannel(treeChannelViewModel.Channel.Marker);
            }

            SelectedChannel = channel;
        }

        /// <summary>
        /// Selects the newly added entry by marker, so the panel, and through OnPropertyChanged the
        /// tree, move to it.
        /// </summary>
        private void AddChannel(IServerChannel channel)
        {
            WagonNumberRecognition.AddChannel(channel);
            SelectedChannel = FindChannel(channel.Marker);
        }

        /// <summary>
        /// Matches by Marker equality and returns null when no tracked channel has that marker.
        /// </summary>
        private TrackedAnalyticsChannel? FindChannel(Marker marker)
        {
            return Channels.FirstOrDefault(c => c.Marker == marker);
        }

        /// <summary>
        /// The tree's connect command is enabled only for a non-null channel that the helper
        /// accepts and whose marker is not already in Channels, so the tree cannot add a duplicate.
        /// </summary>
        private bool CanAddChannelForTree(IServerChannel? channel)
        {
            if (channel is null)
            {
                return false;
            }
            
            if (!ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
            {
                return false;
            }

            return Channels.All(c => c.Marker != channel.Marker);
        }

        private void RemoveServerChannel(IServerChannel channel)
        {
            WagonNumberRecognition.RemoveChannel(channel.Marker);
        }

        /// <summary>
        /// Enabled only when the feed already tracks a channel with this marker.
        /// </summary>
        private bool CanRemoveChannelForTree(IServerChannel channel)
        {
            if (channel is null)
            {
                return false;
            }

            return WagonNumberRecognition.Channels.Any(c => c.Marker == channel.Marker);
        }

        protected override Task InitializeAsync()
        {
            // The guard creates the child tree view model only once, even if initialization runs
            // again before CloseAsync. Its connect and disconnect commands are replaced with this
            // view model's commands, so adding or removing from the tree acts on the feed.
            if (ChannelsViewModel is null)
            {
                ChannelsViewModel = ViewModelFactory.CreateViewModel<ChannelsViewModel>(null);
                ChannelsViewModel.ChannelConnectCommand = AddChannelCommand;
                ChannelsViewModel.ChannelDisconnectCommand = RemoveServerChannelCommand;
                ChannelsViewModel.PropertyChanged += ChannelsViewModel_PropertyChanged;
            }

            // Status is read once up front, and then refreshed on every analyzing change.
            UpdateAnalyticsStatus(AnalyticsModules.WagonRecognition);
            AnalyticsLinkService.IsAnalyzingChanged += LinkService_IsAnalyzingChanged;
            return base.InitializeAsync();
        }

        /// <summary>
        /// The changed source marker is ignored; any change recomputes whether wagon-recognition
        /// analytics can be added.
        /// </summary>
        private void LinkService_IsAnalyzingChanged(object sender, Marker analyzerSourceMarker)
        {
            UpdateAnalyticsStatus(AnalyticsModules.WagonRecognition);
        }

        private void UpdateAnalyticsStatus(AnalyticsModule module)
        {
            IsAnyAnalyticsConnected = WagonNumberRecognition.CanAddAnalyticsChannelsByType(module);
        }

        private void ChannelsViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only SelectedItem changes are forwarded; other property changes on the tree view
            // model are ignored.
            if (e.PropertyName == nameof(ChannelsViewModel.SelectedItem) && ChannelsViewModel is not null)
            {
                _selectionSyncManager.ChannelSelectedItem = ChannelsViewModel.SelectedItem;
            }
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            // The base call runs first so normal change notification happens before the selection
            // is forwarded.
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(SelectedChannel))
            {
                _selectionSyncManager.PanelSelectedItem = SelectedChannel;
            }
        }

        /// <summary>
        /// The null guard covers the command being invoked without a parameter.
        /// </summary>
        private void RemoveChannel(TrackedAnalyticsChannel channel)
        {
            if (channel is null)
            {
                return;
            }

            WagonNumberRecognition.RemoveChannel(channel.Marker);
        }

        #region IDropTarget

        /// <summary>
        /// Accepts a single channel the helper allows, or any folder whatever it contains, with a
        /// Copy effect; any other data leaves Effects untouched, so the drop is not offered.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is IServerChannel channel && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
            {
                dropInfo.Effects = DragDropEffects.Copy;
                return;
            }

            if (dropInfo.Data is FolderStateInfo folderStateInfo)
            {
                dropInfo.Effects = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Repeats the DragOver checks, so only data that DragOver accepted is added.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data is IServerChannel channel && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
            {
                TryAddChannel(channel);
                return;
            }

            if (dropInfo.Data is FolderStateInfo folderStateInfo)
            {
                TryAddFolderToVideoPanel(folderStateInfo);
            }
        }

        /// <summary>
        /// The drop path adds straight to the feed and does not select the new entry, unlike
        /// AddChannel.
        /// </summary>
        private void TryAddChannel(IServerChannel channel)
        {
            WagonNumberRecognition.AddChannel(channel);
        }

        /// <summary>
        /// Walks the folder depth-first. Accepted channels are added, nested folders are recursed
        /// into, and anything else is skipped. For example, a folder holding two allowed channels
        /// and a subfolder with one more adds all three.
        /// </summary>
        private void TryAddFolderToVideoPanel(FolderStateInfo folder)
        {
            foreach (object? item in folder.Items)
            {
                if (item is IServerChannel channel
                    && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
                {
                    TryAddChannel(channel);
                    continue;
                }

                if (item is FolderStateInfo folderState)
                {
                    TryAddFolderToVideoPanel(folderState);
                }
            }
        }

        #endregion /IDropTarget

        #region Conclusion

        protected override Task CloseAsync()
        {
            // The handler is detached before the child is destroyed. Setting the property to null
            // lets a later InitializeAsync create a fresh tree view model.
            if (ChannelsViewModel is not null)
            {
                ChannelsViewModel.PropertyChanged -= ChannelsViewModel_PropertyChanged;
                CatelViewModelHelper.Destroy(ChannelsViewModel);
                ChannelsViewModel = null!;
            }

            // Unsubscribing here keeps the link service from holding this view model alive after
            // it closes.
            AnalyticsLinkService.IsAnalyzingChanged -= LinkService_IsAnalyzingChanged;
            return base.CloseAsync();
        }

        #endregion /Conclusion

        #region IDragSource

        /// <summary>
        /// Dragging an entry out of the panel carries only its Marker, with a Move effect.
        /// </summary>
        void IDragSource.StartDrag(IDragInfo dragInfo)
        {
            if (dragInfo.SourceItem is TrackedAnalyticsChannel sourceData)
            {
                dragInfo.Effects = DragDropEffects.Move;
                dragInfo.Data = sourceData.Marker;
            }
        }

        bool IDragSource.CanStartDrag(IDragInfo dragInfo)
        {
            return dragInfo.SourceItem is TrackedAnalyticsChannel;
        }

        /// <summary>
        /// After a drag from the panel ends in a drop elsewhere, the marker set in StartDrag
        /// identifies which channel to remove from the feed, so dragging out acts as a delete.
        /// </summary>
        void IDragSource.Dropped(IDropInfo dropInfo)
        {
            if (dropInfo.Data is Marker marker)
            {
                WagonNumberRecognition.RemoveChannel(marker);
            }
        }

        void IDragSource.DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
            // no-op
        }

        void IDragSource.DragCancelled()
        {
            // no-op
        }

        /// <summary>
        /// Returning true tells the drag-drop library that the exception has been handled.
        /// </summary>
        bool IDragSource.TryCatchOccurredException(Exception exception)
        {
            return true;
        }

        #endregion /IDragSource
    }
}
