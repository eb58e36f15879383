/*
 * Edits an event feed's settings: its tracked channels, event limits, display flags, schedule, and
 * which event and object types pass its filters. Catel model mapping mirrors most properties onto
 * the IEventFeed and its widget, so edits reach the feed directly. Channels are added and removed
 * through tree commands, bulk commands and drag and drop, and SelectionSyncManager callbacks keep
 * the selection in the channel tree and in the feed list in step. The filters are built in the
 * constructor from the feed's current types, handed to filter view models in InitializeAsync and
 * written back to the feed in CloseAsync. CloseAsync dereferences AllObjectFilters, so
 * InitializeAsync must have run first.
 */
using Catel;
using Catel.Data;
using TelreRex.Client.Localization;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed;
using TelreRex.UICommon;
using Catel.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using static System.Environment;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GongSolutions.Wpf.DragDrop;

namespace TelreRex.EventFeed.ViewModels;

public class EventFeedSettingsViewModel
   : ViewModelBase, IDropTarget, IDragSource
{
   /// <summary>
   /// Created in the constructor with both sync callbacks; the tree side feeds ChannelSelectedItem
   /// and the panel side feeds PanelSelectedItem.
   /// </summary>
   private readonly SelectionSyncManager _selectionSyncManager;
   /// <summary>
   /// Block filters over the feed's current types: filter view models edit them from
   /// InitializeAsync on, and CloseAsync asks IsNeed of each to decide which types to add to or
   /// remove from the feed.
   /// </summary>
   private readonly IElementFilter _filterEvent;
   private readonly IElementFilter _filterObject;

   public static readonly PropertyData EventFeedProperty = RegisterProperty(nameof(EventFeed), typeof(IEventFeed));
   
   /// <summary>
   /// Catel model for every ViewModelToModel property below; with SupportIEditableObject false no
   /// BeginEdit or CancelEdit is called on the feed, so a cancel does not roll edits back through
   /// IEditableObject.
   /// </summary>
   [Model(SupportIEditableObject = false)]
   private IEventFeed EventFeed
   {
      get => GetValue<IEventFeed>(EventFeedProperty);
      set => SetValue(EventFeedProperty, value);
   }

   public static readonly PropertyData ChannelsViewModelProperty = RegisterProperty(nameof(ChannelsViewModel), typeof(ChannelsViewModel));

   public ChannelsViewModel? ChannelsViewModel
   {
      get => GetValue<ChannelsViewModel?>(ChannelsViewModelProperty);
      private set => SetValue(ChannelsViewModelProperty, value);
   }

   public static readonly PropertyData? ChannelsProperty = RegisterProperty(nameof(Channels), typeof(ReadOnlyObservableCollection<TrackedAnalyticsChannel>));

   /// <summary>
   /// Read-only mirror of the feed's channel list; FindChannel and CanAddChannelForTree search it
   /// by marker.
   /// </summary>
   [ViewModelToModel(nameof(EventFeed))]
   public ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels => GetValue<ReadOnlyObservableCollection<TrackedAnalyticsChannel>>(ChannelsProperty);

   public static readonly PropertyData SelectedChannelProperty = RegisterProperty(nameof(SelectedChannel), typeof(TrackedAnalyticsChannel));

   public TrackedAnalyticsChannel SelectedChannel
   {
      get => GetValue<TrackedAnalyticsChannel>(SelectedChannelProperty);
      set => SetValue(SelectedChannelProperty, value);
   }

   public static readonly PropertyData MaxEventCountProperty = RegisterProperty(nameof(MaxEventCount), typeof(int));

   /// <summary>
   /// Nothing in this class clamps the value; MinBoundEventCount and MaxBoundEventCount are only
   /// exposed as the allowed range.
   /// </summary>
   [ViewModelToModel(nameof(EventFeed))]
   public int MaxEventCount
   {
      get => GetValue<int>(MaxEventCountProperty);
      set => SetValue(MaxEventCountProperty, value);
   }
   
   public static readonly PropertyData MaxFaceTrackCountProperty = RegisterProperty(nameof(MaxFaceTrackCount), typeof(int));

   [ViewModelToModel(nameof(EventFeed))]
   public int MaxFaceTrackCount
   {
      get => GetValue<int>(MaxFaceTrackCountProperty);
      set => SetValue(MaxFaceTrackCountProperty, value);
   }

   public static readonly PropertyData IsSetupProperty = RegisterProperty(nameof(IsSetup), typeof(bool));
   
   /// <summary>
   /// Getter-only mirror; CanRemoveAllChannels reads EventFeed.IsSetup directly instead.
   /// </summary>
   [ViewModelToModel(nameof(EventFeed))]
   public bool IsSetup => GetValue<bool>(IsSetupProperty);
   
   public static readonly PropertyData WidgetProperty = RegisterProperty(nameof(Widget), typeof(IFeedWidget));

   /// <summary>
   /// Second Catel model, taken from the feed in the constructor; DeviceListWidth maps to it and
   /// OnPropertyChanged writes its ScheduleId.
   /// </summary>
   [Model(SupportIEditableObject = false)]
   private IFeedWidget Widget
   {
      get => GetValue<IFeedWidget>(WidgetProperty);
      set => SetValue(WidgetProperty, value);
   }

   public static readonly PropertyData IsAutoAnimatingProperty = RegisterProperty(nameof(IsAutoAnimating), typeof(bool));

   [ViewModelToModel(nameof(EventFeed))]
   public bool IsAutoAnimating
   {
      get => GetValue<bool>(IsAutoAnimatingProperty);
      set => SetValue(IsAutoAnimatingProperty, value);
   }

   public static readonly PropertyData DeviceListWidthProperty = RegisterProperty(nameof(DeviceListWidth), typeof(double));

   [ViewModelToModel(nameof(Widget))]
   public double DeviceListWidth
   {
      get => GetValue<double>(DeviceListWidthProperty);
      set => SetValue(DeviceListWidthProperty, value);
   }

   /// <summary>
   /// Defaults to true until UpdateAnalyticsStatus runs in InitializeAsync.
   /// </summary>
   public static readonly PropertyData IsAnyAnalyticsConnectedProperty = RegisterProperty<EventFeedSettingsViewModel, bool>(x => x.IsAnyAnalyticsConnected, true);

   public bool IsAnyAnalyticsConnected
   {
      get => GetValue<bool>(IsAnyAnalyticsConnectedProperty);
      private set => SetValue(IsAnyAnalyticsConnectedProperty, value);
   }
   public static readonly PropertyData AllEventFiltersProperty = RegisterProperty<EventFeedSettingsViewModel, EventsFilterViewModel?>(x => x.AllEventFilters);

   public EventsFilterViewModel? AllEventFilters
   {
      get => GetValue<EventsFilterViewModel>(AllEventFiltersProperty);
      private set => SetValue(AllEventFiltersProperty, value);
   }

   public static readonly PropertyData AllObjectFiltersProperty = RegisterProperty<EventFeedSettingsViewModel, ObjectsFilterViewModel?>(x => x.AllObjectFilters);

   public ObjectsFilterViewModel? AllObjectFilters
   {
      get => GetValue<ObjectsFilterViewModel>(AllObjectFiltersProperty);
      private set => SetValue(AllObjectFiltersProperty, value);
   }

   public static readonly PropertyData SelectedScheduleProperty = RegisterProperty<EventFeedSettingsViewModel, Schedule>(x => x.SelectedSchedule);

   public Schedule SelectedSchedule
   {
      get => GetValue<Schedule>(SelectedScheduleProperty);
      set => SetValue(SelectedScheduleProperty, value);
   }

   public static readonly PropertyData IsListViewModeProperty = RegisterProperty<EventFeedSettingsViewModel, bool>(x => x.IsListViewMode);

   [ViewModelToModel(nameof(EventFeed))]
   public bool IsListViewMode
   {
      get => GetValue<bool>(IsListViewModeProperty);
      set => SetValue(IsListViewModeProperty, value);
   }

   public static readonly PropertyData IsClassConfidenceShownProperty = RegisterProperty(nameof(IsClassConfidenceShown), typeof(bool));

   [ViewModelToModel(nameof(EventFeed))]
   public bool IsClassConfidenceShown
   {
      get => GetValue<bool>(IsClassConfidenceShownProperty);
      set => SetValue(IsClassConfidenceShownProperty, value);
   }
   
   /// <summary>
   /// These static properties call the helper on every access rather than caching the lists.
   /// </summary>
   private static IReadOnlyList<Type> AvailableEventTypes => EventFeedHelper.GetEventTypesForEventFeed();
   private static IReadOnlyList<Type> AvailableObjectTypes => EventFeedHelper.GetObjectTypesForEventFeed();

   /// <summary>
   /// Used in CloseAsync only when the object filter reports IsAllElements as true.
   /// </summary>
   private static IReadOnlyList<Type> AllObjectTypes => EventFeedHelper.GetAllObjectTypesForEventFeed();
   
   private IViewModelFactory ViewModelFactory { get; }
   private IAnalyticsLinkService AnalyticsLinkService { get; }
   private IScheduleOptions ScheduleOptions { get; }

   /// <summary>
   /// A new list is built on each access; these modules are left out of AddAllAnalyzableChannels.
   /// </summary>
   private static IReadOnlyList<AnalyticsModule> ExceptedModules
      => new List<AnalyticsModule>
      {
         AnalyticsModules.LicensePlateRecognition,
         AnalyticsModules.NeuroLicensePlateRecognition,
         AnalyticsModules.WagonRecognition,
         AnalyticsModules.FaceRecognition,
         AnalyticsModules.CodeDetector
      };

   public ObservableCollection<Schedule> AvailableSchedules { get; }

   /// <summary>
   /// Every known module minus the excepted ones; Except uses default equality and drops
   /// duplicates.
   /// </summary>
   private static IReadOnlyList<AnalyticsModule> AvailableModules
      => AnalyticsModules.Modules.Except(ExceptedModules).ToList();

   public Command<TrackedAnalyticsChannel> RemoveChannelCommand { get; }
   public Command<IServerChannel> AddChannelCommand { get; }
   public Command<IServerChannel> RemoveServerChannelCommand { get; }
   public Command AddAllAnalyzableChannelCommand { get; }
   public Command RemoveAllChannelsCommand { get; }
   /// <summary>
   /// Range for MaxEventCount: 10 to 300 in a 64-bit process, 10 to 100 in a 32-bit one.
   /// </summary>
   public int MinBoundEventCount { get; } = 10;

   public int MaxBoundEventCount { get; } = Is64BitProcess ? 300 : 100;

   public EventFeedSettingsViewModel(IEventFeed eventFeed, IViewModelFactory viewModelFactory, IAnalyticsLinkService analyticsLinkService, IScheduleOptions scheduleOptions)
   {
      EventFeed = eventFeed ?? throw new ArgumentNullException(nameof(eventFeed));
      ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
      AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
      ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));

      // Widget is assigned before SelectedSchedule because setting the schedule can reach
      // OnPropertyChanged, which writes Widget.ScheduleId.
      Widget = eventFeed.Widget;

      AvailableSchedules = new ObservableCollection<Schedule>(ScheduleOptions.Schedules);
      SelectedSchedule = ScheduleOptions.FindSchedule(Widget.ScheduleId);

      // The first callback moves panel selection into the tree, the second moves tree selection
      // into the panel.
      _selectionSyncManager = new SelectionSyncManager(SynchronizeTreeSelection, SynchronizeVideoPanelSelection);

      // These two commands are handed to the tree's ChannelsViewModel in InitializeAsync as its
      // connect and disconnect commands.
      AddChannelCommand = new Command<IServerChannel>(AddChannel, CanAddChannelForTree, Global.Language.AddToEventFeed);
      RemoveChannelCommand = new Command<TrackedAnalyticsChannel>(RemoveChannel);
      RemoveAllChannelsCommand = new Command(RemoveAllChannels, CanRemoveAllChannels);
      RemoveServerChannelCommand = new Command<IServerChannel>(RemoveServerChannel, CanRemoveChannelForTree, Global.Language.DeleteFromEventFeed);
      AddAllAnalyzableChannelCommand = new Command(AddAllAnalyzableChannels);
      
      // Each filter blocks the feed's filter-mapped types; IsNeed on them later decides the feed's
      // type set.
      _filterEvent = CreateFilter(EventFeedHelper.GetEventTypesForEventFeedFilter(this.EventFeed.EventTypes));
      _filterObject = CreateFilter(EventFeedHelper.GetObjectTypesForEventFeedFilter(this.EventFeed.ObjectTypes));
   }

   /// <summary>
   /// Bulk removal is offered only once the feed reports it is set up.
   /// </summary>
   private bool CanRemoveAllChannels()
   {
      return EventFeed.IsSetup;
   }

   private void RemoveAllChannels()
   {
      EventFeed.RemoveAllChannels();
   }

   /// <summary>
   /// Asks the feed to add channels for each allowed module in turn.
   /// </summary>
   private void AddAllAnalyzableChannels()
   {
      foreach (var module in AvailableModules)
      {
         EventFeed.AddAnalyticsChannelsByType(module);
      }
   }

   /// <summary>
   /// Called by the sync manager when the panel selection changes; a null channel passes a null
   /// marker to the tree. The CanExecute results are not used here.
   /// </summary>
   private void SynchronizeTreeSelection(IMarked? channel)
   {
      ChannelsViewModel.SelectChannel(channel?.Marker);

      ChannelsViewModel.ChannelDisconnectCommand.CanExecute(channel);
      ChannelsViewModel.ChannelConnectCommand.CanExecute(channel);
   }

   /// <summary>
   /// Only tree channel items map to a feed entry; folders, and channels the feed lacks, clear
   /// SelectedChannel to null.
   /// </summary>
   private void SynchronizeVideoPanelSelection(TreeObjectViewModel? treeObjectViewModel)
   {
      TrackedAnalyticsChannel? channel = null;
      if (treeObjectViewModel is TreeChannelViewModel viewModel)
      {
         channel = FindChannel(viewModel.Channel.Marker);
      }

      SelectedChannel = channel;
   }

   /// <summary>
   /// After adding, the new entry is selected, which OnPropertyChanged forwards to the sync
   /// manager; if the feed did not add it, FindChannel returns null and the selection clears.
   /// </summary>
   private void AddChannel(IServerChannel channel)
   {
      EventFeed.AddChannel(channel);

      SelectedChannel = FindChannel(channel.Marker);
   }

   private TrackedAnalyticsChannel? FindChannel(Marker marker)
   {
      return Channels.FirstOrDefault(c => c.Marker == marker);
   }

   /// <summary>
   /// False for null, for a channel refused by CanAddChannelInUserListNoAdam, and when any tracked
   /// channel already has the same marker.
   /// </summary>
   private bool CanAddChannelForTree(IServerChannel? channel)
   {
      if (channel == null)
         return false;

      if (!channel.CanAddChannelInUserListNoAdam())
         return false;

      return Channels.All(c => c.Marker != channel.Marker);
   }

   private void RemoveServerChannel(IServerChannel channel)
   {
      EventFeed.RemoveChannel(channel.Marker);
   }

   /// <summary>
   /// Checks the feed's own Channels list, not the mirrored Channels property.
   /// </summary>
   private bool CanRemoveChannelForTree(IServerChannel? channel)
   {
      if (channel == null)
         return false;

      return EventFeed.Channels.Any(c => c.Marker == channel.Marker);
   }

   /// <summary>
   /// Status is computed before subscribing so the flag is right from the start. The tree view
   /// model is created only when null, while both filter view models are created anew on each
   /// initialization.
   /// </summary>
   protected override Task InitializeAsync()
   {
      UpdateAnalyticsStatus();
      AnalyticsLinkService.IsAnalyzingChanged += LinkService_IsAnalyzingChanged;

      if (ChannelsViewModel == null)
      {
         ChannelsViewModel = ViewModelFactory.CreateViewModel<ChannelsViewModel>();
         ChannelsViewModel.ChannelConnectCommand = AddChannelCommand;
         ChannelsViewModel.ChannelDisconnectCommand = RemoveServerChannelCommand;
         ChannelsViewModel.PropertyChanged += ChannelsViewModel_PropertyChanged;
      }

      AllEventFilters = ViewModelFactory.CreateViewModel<EventsFilterViewModel>();
      AllEventFilters.InitializeAllFilters(_filterEvent, AvailableEventTypes);
      AllObjectFilters = ViewModelFactory.CreateViewModel<ObjectsFilterViewModel>();
      AllObjectFilters.InitializeAllFilters(_filterObject, AvailableObjectTypes);

      return base.InitializeAsync();
   }

   /// <summary>
   /// The returned filter blocks the given types; IsNeed on them is what CloseAsync consults.
   /// </summary>
   private static IElementFilter CreateFilter(IEnumerable<Type> eventTypes)
   {
      var filter = new BlockEventFilter();
      filter.Block(eventTypes);
      return filter;
   }

   /// <summary>
   /// Only SelectedItem changes are forwarded; other tree property changes are ignored.
   /// </summary>
   private void ChannelsViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
   {
      if (e.PropertyName == nameof(ChannelsViewModel.SelectedItem))
      {
         _selectionSyncManager.ChannelSelectedItem = ChannelsViewModel.SelectedItem;
      }
   }

   /// <summary>
   /// The base handler runs first; selection changes then go to the sync manager and schedule
   /// changes go to the widget.
   /// </summary>
   protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
   {
      base.OnPropertyChanged(e);

      if (e.PropertyName == nameof(SelectedChannel))
      {
         _selectionSyncManager.PanelSelectedItem = SelectedChannel;
      }
      else if (e.PropertyName == nameof(SelectedSchedule))
      {
         Widget.ScheduleId = SelectedSchedule.ScheduleID;
      }
   }

   /// <summary>
   /// A null command parameter is ignored.
   /// </summary>
   private void RemoveChannel(TrackedAnalyticsChannel channel)
   {
      if (channel == null)
         return;

      EventFeed.RemoveChannel(channel.Marker);
   }

   /// <summary>
   /// Addable channels and folders get a Copy effect; any other data leaves Effects as it was, so
   /// no drop is offered.
   /// </summary>
   void IDropTarget.DragOver(IDropInfo dropInfo)
   {
      if (dropInfo.Data is IServerChannel channel && channel.CanAddChannelInUserListNoAdam())
      {
         dropInfo.Effects = DragDropEffects.Copy;
      }
      else if (dropInfo.Data is FolderStateInfo)
      {
         dropInfo.Effects = DragDropEffects.Copy;
      }
   }

   /// <summary>
   /// Single channels are checked here; folders are checked item by item in
   /// TryAddFolderToVideoPanel.
   /// </summary>
   void IDropTarget.Drop(IDropInfo dropInfo)
   {
      if (dropInfo.Data is IServerChannel channel && channel.CanAddChannelInUserListNoAdam())
      {
         TryAddChannel(channel);
         return;
      }

      if (dropInfo.Data is FolderStateInfo folderState)
      {
         TryAddFolderToVideoPanel(folderState);
      }
   }

   /// <summary>
   /// Unlike AddChannel, this adds without selecting the new entry.
   /// </summary>
   private void TryAddChannel(IServerChannel channel)
   {
      EventFeed.AddChannel(channel);
   }
   
   /// <summary>
   /// Walks the folder depth-first, recursing into nested folders; items that are neither an
   /// addable channel nor a folder are skipped.
   /// </summary>
   private void TryAddFolderToVideoPanel(FolderStateInfo folder)
   {
      foreach (var item in folder.Items)
      {
         if (item is IServerChannel channel && channel.CanAddChannelInUserListNoAdam())
         {
            TryAddChannel(channel);
         }
         else if (item is FolderStateInfo folderState)
         {
            TryAddFolderToVideoPanel(folderState);
         }
      }
   }

   /// <summary>
   /// The marker is ignored; the whole status is recomputed on every change.
   /// </summary>
   private void LinkService_IsAnalyzingChanged(object? sender, Marker analyzerSourceMarker)
   {
      UpdateAnalyticsStatus();
   }

   private void UpdateAnalyticsStatus()
   {
      var allRegistered = AnalyticsLinkService.GetAllAnalyzableChannel();

      // True when the link service reports one or more analyzable channels, false on an empty
      // list.
      IsAnyAnalyticsConnected = allRegistered.Count > 0;
   }

   /// <summary>
   /// Writes the filter choices back to the feed: every listed type is added if the filter needs it
   /// and removed otherwise. Object types cover all object types when IsAllElements is true and
   /// only the available ones otherwise; both loops use AddEventType and RemoveEventType.
   /// </summary>
   protected override Task CloseAsync()
   {
      foreach (var element in AllObjectFilters!.IsAllElements == true ? AllObjectTypes : AvailableObjectTypes)
      {
         if (_filterObject.IsNeed(element))
         {
            EventFeed.AddEventType(element);
         }
         else
         {
            EventFeed.RemoveEventType(element);
         }
      }
      
      foreach (var element in AvailableEventTypes)
      {
         if (_filterEvent.IsNeed(element))
         {
            EventFeed.AddEventType(element);
         }
         else
         {
            EventFeed.RemoveEventType(element);
         }
      }

      // Unsubscribing and destroying the tree view model, then nulling it, lets a later
      // InitializeAsync build a fresh one.
      AnalyticsLinkService.IsAnalyzingChanged -= LinkService_IsAnalyzingChanged;

      if (ChannelsViewModel != null)
      {
         ChannelsViewModel.PropertyChanged -= ChannelsViewModel_PropertyChanged;
         
         ChannelsViewModel.Destroy();
         ChannelsViewModel = null;
      }

      return base.CloseAsync();
   }

   /// <summary>
   /// Dragging a feed entry carries only its marker, with a Move effect.
   /// </summary>
   void IDragSource.StartDrag(IDragInfo dragInfo)
   {
      if (dragInfo.SourceItem is TrackedAnalyticsChannel channel)
      {
         dragInfo.Effects = DragDropEffects.Move;
         dragInfo.Data = channel.Marker;
      }
   }

   bool IDragSource.CanStartDrag(IDragInfo dragInfo)
   {
      return dragInfo.SourceItem is TrackedAnalyticsChannel;
   }

   /// <summary>
   /// When the move completes, the dragged marker is removed from the feed, so dragging a channel
   /// out of the list drops it.
   /// </summary>
   void IDragSource.Dropped(IDropInfo dropInfo)
   {
      if (dropInfo.Data is Marker marker)
      {
         EventFeed.RemoveChannel(marker);
      }
   }

   /// <summary>
   /// Nothing to do after a finished or cancelled drag.
   /// </summary>
   void IDragSource.DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
   {
   }

   void IDragSource.DragCancelled()
   {
   }

   /// <summary>
   /// Reports every exception raised during drag and drop as handled.
   /// </summary>
   bool IDragSource.TryCatchOccurredException(Exception exception)
   {
      return true;
   }
}
