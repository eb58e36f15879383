/*
 * A settings screen for an event feed of code detections: it wraps an IEventFeed and a
 * QrCodeWidget, exposes feed values through Catel model mappings, and lets the user add or remove
 * channels by command, from a channel tree, or by drag and drop. InitializeAsync creates the tree
 * view model once, hands it this class's add and remove commands, and copies the widget's mode
 * flags into local properties. Selection is mirrored between the tree and the channel list through
 * a SelectionSyncManager. The mode flags and event types are written back to the widget and feed
 * only in CloseAsync, which also tears the tree down.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Catel.Data;

using Catel.MVVM;

using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed;

using TelreRex.Client.Localization;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels
{
	/// <summary>
	/// As a drop target it accepts server channels and folders from the tree. As a drag source it
	/// lets a list entry be dragged out, which removes that channel from the feed.
	/// </summary>
	public class QrCodeSettingsViewModel : ViewModelBase, IDropTarget, IDragSource
	{
		/// <summary>
		/// Tree selections reach it through ChannelSelectedItem and list selections through
		/// PanelSelectedItem. The two callbacks given at construction update the tree and the list
		/// respectively.
		/// </summary>
		private readonly SelectionSyncManager _selectionSyncManager;

		/// <summary>
		/// Gets or sets the value of the <see cref="Widget"/> property.
		/// </summary>
		[Model(SupportIEditableObject = false)]
		public QrCodeWidget Widget
		{
			get { return GetValue<QrCodeWidget>(WidgetProperty); }
			set { SetValue(WidgetProperty, value); }
		}

		/// <summary>
		/// Register the Widget property so it is known in the class.
		/// </summary>
		public static readonly PropertyData WidgetProperty = RegisterProperty<QrCodeSettingsViewModel, QrCodeWidget>(x => x.Widget);

		/// <summary>
		/// Gets or sets the value of the <see cref="DeviceListWidth"/> property.
		/// </summary>
		[ViewModelToModel("Widget", "DeviceListWidth")]
		public double DeviceListWidth
		{
			get { return GetValue<double>(DeviceListWidthProperty); }
			set { SetValue(DeviceListWidthProperty, value); }
		}

		/// <summary>
		/// Register the DeviceListWidth property so it is known in the class.
		/// </summary>
		public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<QrCodeSettingsViewModel, double>(x => x.DeviceListWidth);

		/// <summary>
		/// Gets or sets the value of the <see cref="EventFeed"/> property.
		/// </summary>
		[Model(SupportIEditableObject = false)]
		private IEventFeed EventFeed
		{
			// Private model that is the mapping source for Channels, MaxEventCount, IsSetup and
			// CanAddAnalytics, so those reflect the feed rather than the widget.
			get { return GetValue<IEventFeed>(EventFeedProperty); }
			set { SetValue(EventFeedProperty, value); }
		}

		/// <summary>
		/// Register the EventFeed property so it is known in the class.
		/// </summary>
		public static readonly PropertyData EventFeedProperty = RegisterProperty<QrCodeSettingsViewModel, IEventFeed>(x => x.EventFeed);

		/// <summary>
		/// Gets or sets the value of the <see cref="ChannelsViewModel"/> property.
		/// </summary>
		public ChannelsViewModel ChannelsViewModel
		{
			get { return GetValue<ChannelsViewModel>(ChannelsViewModelProperty); }
			private set { SetValue(ChannelsViewModelProperty, value); }
		}

		/// <summary>
		/// Register the ChannelsViewModel property so it is known in the class.
		/// </summary>
		public static readonly PropertyData ChannelsViewModelProperty = RegisterProperty<QrCodeSettingsViewModel, ChannelsViewModel>(x => x.ChannelsViewModel);

		/// <summary>
		/// Gets or sets the value of the <see cref="Channels"/> property.
		/// </summary>
		[ViewModelToModel("EventFeed", "Channels")]
		public ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels
		{
			// Getter only; the value is supplied from EventFeed.Channels by the mapping.
			// FindChannel and CanAddChannelForTree search this collection.
			get { return GetValue<ReadOnlyObservableCollection<TrackedAnalyticsChannel>>(ChannelsProperty); }
		}

		/// <summary>
		/// Register the Channels property so it is known in the class.
		/// </summary>
		public static readonly PropertyData ChannelsProperty = RegisterProperty<QrCodeSettingsViewModel, ReadOnlyObservableCollection<TrackedAnalyticsChannel>>(x => x.Channels);

		/// <summary>
		/// Gets or sets the value of the <see cref="SelectedChannel"/> property.
		/// </summary>
		public TrackedAnalyticsChannel SelectedChannel
		{
			// Every change is forwarded to the sync manager in OnPropertyChanged. It becomes null
			// when a lookup by marker finds nothing.
			get { return GetValue<TrackedAnalyticsChannel>(SelectedChannelProperty); }
			set { SetValue(SelectedChannelProperty, value); }
		}

		/// <summary>
		/// Register the SelectedChannel property so it is known in the class.
		/// </summary>
		public static readonly PropertyData SelectedChannelProperty = RegisterProperty<QrCodeSettingsViewModel, TrackedAnalyticsChannel>(x => x.SelectedChannel);

		/// <summary>
		/// Gets or sets the value of the <see cref="MaxEventCount"/> property.
		/// </summary>
		[ViewModelToModel("EventFeed", "MaxEventCount")]
		public int MaxEventCount
		{
			get { return GetValue<int>(MaxEventCountProperty); }
			set { SetValue(MaxEventCountProperty, value); }
		}

		/// <summary>
		/// Register the MaxEventCount property so it is known in the class.
		/// </summary>
		public static readonly PropertyData MaxEventCountProperty = RegisterProperty<QrCodeSettingsViewModel, int>(x => x.MaxEventCount);

		/// <summary>
		/// Gets or sets the value of the <see cref="IsSetup"/> property.
		/// </summary>
		[ViewModelToModel("EventFeed", "IsSetup")]
		public bool IsSetup
		{
			get { return GetValue<bool>(IsSetupProperty); }
		}

		/// <summary>
		/// Register the IsSetup property so it is known in the class.
		/// </summary>
		public static readonly PropertyData IsSetupProperty = RegisterProperty<QrCodeSettingsViewModel, bool>(x => x.IsSetup);

		/// <summary>
		/// Local copy loaded from the widget in InitializeAsync and written back only in
		/// CloseAsync, so edits reach the widget only when the view model closes.
		/// </summary>
		public bool OnlyAlarmCodes
		{
			get { return GetValue<bool>(OnlyAlarmCodesProperty); }
			set { SetValue(OnlyAlarmCodesProperty, value); }
		}

		public static readonly PropertyData OnlyAlarmCodesProperty = RegisterProperty<QrCodeSettingsViewModel, bool>(x => x.OnlyAlarmCodes);

		/// <summary>
		/// Besides being written back on close, each change switches AnalyticsModule. A value that
		/// differs from the widget's at close clears the feed.
		/// </summary>
		public bool IsQrVerificationMode
		{
			get { return GetValue<bool>(IsQrVerificationModeProperty); }
			set { SetValue(IsQrVerificationModeProperty, value); }
		}

		public static readonly PropertyData IsQrVerificationModeProperty = RegisterProperty<QrCodeSettingsViewModel, bool>(x => x.IsQrVerificationMode);

		[ViewModelToModel("EventFeed", "CanAddAnalytics")]
		public bool CanAddAnalytics
		{
			get { return GetValue<bool>(CanAddAnalyticsProperty); }
		}

		/// <summary>
		/// Defaults to true until the mapping supplies the feed's value.
		/// </summary>
		public static readonly PropertyData CanAddAnalyticsProperty = RegisterProperty<QrCodeSettingsViewModel, bool>(x => x.CanAddAnalytics, true);

		private IViewModelFactory ViewModelFactory { get; }

		public ICodeRecognitionService CodeRecognitionService { get; }
		
		public Command<TrackedAnalyticsChannel> RemoveChannelCommand { get; }
		public Command<IServerChannel> AddChannelCommand { get; }
		public Command<IServerChannel> RemoveServerChannelCommand { get; }

		public Command AddAllAnalyzableChannelCommand { get; }

		public Command RemoveAllChannelsCommand { get; }

		public int MinBoundEventCount { get; }
		public int MaxBoundEventCount { get; }

		/// <summary>
		/// Module used by AddAllAnalyzableChannels. It changes only through ChangeAnalyticsModule,
		/// for example when InitializeAsync sets IsQrVerificationMode from false to true.
		/// </summary>
		private AnalyticsModule AnalyticsModule { get; set; } = AnalyticsModules.CodeDetector;

		public QrCodeSettingsViewModel(
			IEventFeed faceRecognition,
			IViewModelFactory viewModelFactory,
			ICodeRecognitionService codeRecognitionService)
		{
			// The parameter named faceRecognition is the event feed this view model edits.
			EventFeed = faceRecognition ?? throw new ArgumentNullException(nameof(faceRecognition));
			ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
			CodeRecognitionService = codeRecognitionService ?? throw new ArgumentNullException(nameof(codeRecognitionService));

			_selectionSyncManager = new SelectionSyncManager(SynchronizeTreeSelection, SynchronizeVideoPanelSelection);

			AddChannelCommand = new Command<IServerChannel>(AddChannel, CanAddChannelForTree, Global.Language.AddToEventFeed);
			RemoveChannelCommand = new Command<TrackedAnalyticsChannel>(RemoveChannel);
			RemoveAllChannelsCommand = new Command(RemoveAllChannels, CanRemoveAllChannels);
			RemoveServerChannelCommand = new Command<IServerChannel>(RemoveServerChannel, CanRemoveChannelForTree, Global.Language.DeleteFromEventFeed);
			AddAllAnalyzableChannelCommand = new Command(AddAllAnalyzableChannels);

			MinBoundEventCount = 10;
			// The upper bound is 300 in a 64-bit process and 100 in a 32-bit one; the lower bound
			// is 10 in both.
			MaxBoundEventCount = Environment.Is64BitProcess ? 300 : 100;
		}

		private bool CanRemoveAllChannels()
		{
			return EventFeed.IsSetup;
		}

		private void RemoveAllChannels()
		{
			EventFeed.RemoveAllChannels();
		}

		private void AddAllAnalyzableChannels()
		{
			EventFeed.AddAnalyticsChannelsByType(AnalyticsModule);
		}

		/// <summary>
		/// A null channel passes a null marker to SelectChannel.
		/// </summary>
		private void SynchronizeTreeSelection(IMarked channel)
		{
			ChannelsViewModel.SelectChannel(channel?.Marker);
			ChannelsViewModel.ChannelDisconnectCommand.CanExecute(channel);
			ChannelsViewModel.ChannelConnectCommand.CanExecute(channel);
		}

		/// <summary>
		/// Only tree channel nodes map to a list entry. Any other node, such as a folder, clears
		/// SelectedChannel to null.
		/// </summary>
		private void SynchronizeVideoPanelSelection(TreeObjectViewModel treeObjectViewModel)
		{
			TrackedAnalyticsChannel ch = null;
			if (treeObjectViewModel is TreeChannelViewModel c)
			{
				ch = FindChannel(c.Channel.Marker);
			}
			SelectedChannel = ch;
		}

		/// <summary>
		/// After adding, the new list entry is looked up by marker and selected. If the feed did
		/// not add it, FindChannel returns null and the selection clears.
		/// </summary>
		private void AddChannel(IServerChannel channel)
		{
			EventFeed.AddChannel(channel);
			SelectedChannel = FindChannel(channel.Marker);
		}

		/// <summary>
		/// Returns the first entry with an equal Marker, or null if there is none.
		/// </summary>
		private TrackedAnalyticsChannel FindChannel(Marker marker)
		{
			return Channels.FirstOrDefault(c => c.Marker == marker);
		}

		/// <summary>
		/// False for null, for channels the helper rejects, and for channels whose marker is
		/// already in the list, which blocks duplicates from the tree.
		/// </summary>
		private bool CanAddChannelForTree(IServerChannel? channel)
		{
			if (channel is null) return false;

			if (!ServerChannelHelper.CanAddChannelInUserListNoAdam(channel)) return false;
			return Channels.All(c => c.Marker != channel.Marker);
		}

		private void RemoveServerChannel(IServerChannel channel)
		{

			EventFeed.RemoveChannel(channel.Marker);
		}

		/// <summary>
		/// True only when the feed already holds a channel with the same marker.
		/// </summary>
		private bool CanRemoveChannelForTree(IServerChannel channel)
		{
			if (channel is null) return false;
			return EventFeed.Channels.Any(c => c.Marker == channel.Marker);
		}

		/// <summary>
		/// The null check creates the tree once per open. CloseAsync sets it back to null, so the
		/// next open builds a fresh one. Its connect and disconnect commands are replaced so that
		/// tree actions act on this feed.
		/// </summary>
		protected override Task InitializeAsync()
		{
			if (ChannelsViewModel is null)
			{
				ChannelsViewModel = ViewModelFactory.CreateViewModel<ChannelsViewModel>();
				ChannelsViewModel.ChannelConnectCommand = AddChannelCommand;
				ChannelsViewModel.ChannelDisconnectCommand = RemoveServerChannelCommand;
				ChannelsViewModel.PropertyChanged += ChannelsViewModel_PropertyChanged;
			}

			// Setting IsQrVerificationMode here runs OnPropertyChanged, so AnalyticsModule follows
			// the widget's stored mode.
			OnlyAlarmCodes = Widget.OnlyAlarmCodes;
			IsQrVerificationMode = Widget.IsQrVerificationMode;

			return base.InitializeAsync();
		}

		/// <summary>
		/// Only SelectedItem changes are forwarded; the null check covers events that arrive once
		/// the tree is gone.
		/// </summary>
		private void ChannelsViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != nameof(ChannelsViewModel.SelectedItem) || ChannelsViewModel == null) return;
			_selectionSyncManager.ChannelSelectedItem = ChannelsViewModel.SelectedItem;
		}

		/// <summary>
		/// Base handling runs first so Catel finishes its own change processing before selection
		/// sync or module switching.
		/// </summary>
		protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.PropertyName == nameof(SelectedChannel))
			{
				_selectionSyncManager.PanelSelectedItem = SelectedChannel;
			}
			else if (e.PropertyName == nameof(IsQrVerificationMode))
			{
				ChangeAnalyticsModule();
			}
		}

		private void ChangeAnalyticsModule() 
		{
			AnalyticsModule = IsQrVerificationMode 
				? AnalyticsModules.QRVerificationDetector 
				: AnalyticsModules.CodeDetector;
		}

		private void RemoveChannel(TrackedAnalyticsChannel? channel)
		{
			if (channel is null) return;
			EventFeed.RemoveChannel(channel.Marker);
		}

		/// <summary>
		/// Valid channels and any folder get Copy; folder contents are filtered later in Drop.
		/// Other data leaves Effects unchanged, so the drop is not offered.
		/// </summary>
		void IDropTarget.DragOver(IDropInfo dropInfo)
		{
			if (dropInfo.Data is IServerChannel ch && ServerChannelHelper.CanAddChannelInUserListNoAdam(ch))
			{
				dropInfo.Effects = DragDropEffects.Copy;
			}
			else if (dropInfo.Data is FolderStateInfo)
			{
				dropInfo.Effects = DragDropEffects.Copy;
			}
		}

		/// <summary>
		/// Channels go through the same helper check as in DragOver; folders are expanded
		/// recursively.
		/// </summary>
		void IDropTarget.Drop(IDropInfo dropInfo)
		{
			if (dropInfo.Data is IServerChannel ch && ServerChannelHelper.CanAddChannelInUserListNoAdam(ch))
			{
				TryAddChannel(ch);
			}
			else if (dropInfo.Data is FolderStateInfo folder)
			{
				TryAddFolderToVideoPanel(folder);
			}
		}

		/// <summary>
		/// Unlike AddChannel, this neither selects the new entry nor checks for duplicates here.
		/// </summary>
		private void TryAddChannel(IServerChannel channel)
		{
			EventFeed.AddChannel(channel);
		}

		/// <summary>
		/// Walks nested folders depth first, adding each channel the helper accepts and skipping
		/// items that are neither channels nor folders.
		/// </summary>
		private void TryAddFolderToVideoPanel(FolderStateInfo folder)
		{
			foreach (var item in folder.Items)
			{
				if (item is IServerChannel ch && ServerChannelHelper.CanAddChannelInUserListNoAdam(ch))
				{
					TryAddChannel(ch);
				}
				else if (item is FolderStateInfo f)
				{
					TryAddFolderToVideoPanel(f);
				}
			}
		}

		/// <summary>
		/// The comparison must run before the widget is overwritten, or a mode change could not be
		/// detected. Switching modes clears the feed's existing content.
		/// </summary>
		protected override Task CloseAsync()
		{
			if (Widget.IsQrVerificationMode != IsQrVerificationMode)
			{
				EventFeed.Clear();
			}
			Widget.IsQrVerificationMode = IsQrVerificationMode;
			Widget.OnlyAlarmCodes = OnlyAlarmCodes;

			// Both differences are materialized with ToList before the feed is modified, so the
			// loops do not enumerate EventTypes while it changes. Example: feed {A, B} and widget
			// {B, C} give remove [A] and add [C].
			var removeTypes = EventFeed.EventTypes.Except(Widget.EventTypes).ToList();
			var addTypes = Widget.EventTypes.Except(EventFeed.EventTypes).ToList();

			foreach (var type in removeTypes)
			{
				EventFeed.RemoveEventType(type);
			}

			foreach (var type in addTypes)
			{
				EventFeed.AddEventType(type);
			}

			// Unsubscribe before Destroy so the destroyed tree cannot call back. Setting it to
			// null makes the next InitializeAsync create a new one.
			if (ChannelsViewModel != null)
			{
				ChannelsViewModel.PropertyChanged -= ChannelsViewModel_PropertyChanged;
				ChannelsViewModel.Destroy();
				ChannelsViewModel = null;
			}

			return base.CloseAsync();
		}

		/// <summary>
		/// The drag carries only the channel's marker, with the Move effect.
		/// </summary>
		void IDragSource.StartDrag(IDragInfo dragInfo)
		{
			if (dragInfo.SourceItem is TrackedAnalyticsChannel ch)
			{
				dragInfo.Effects = DragDropEffects.Move;
				dragInfo.Data = ch.Marker;
			}
		}

		bool IDragSource.CanStartDrag(IDragInfo dragInfo)
		{
			return dragInfo.SourceItem is TrackedAnalyticsChannel;
		}

		/// <summary>
		/// When a list entry dragged out of this view is dropped, its channel is removed from the
		/// feed by marker.
		/// </summary>
		void IDragSource.Dropped(IDropInfo dropInfo)
		{
			if (dropInfo.Data is Marker m)
			{
				EventFeed.RemoveChannel(m);
			}
		}

		void IDragSource.DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo) { }
		void IDragSource.DragCancelled() { }

		bool IDragSource.TryCatchOccurredException(System.Exception exception) => true;
	}
}
