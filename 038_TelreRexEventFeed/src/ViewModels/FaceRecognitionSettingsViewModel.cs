/*
 * Backs the settings panel of a face recognition event feed: it wraps an IEventFeed model and a
 * FaceRecognitionWidget, and Catel ViewModelToModel mappings mirror feed values such as Channels,
 * MaxEventCount and IsSetup into this view model. Commands and drag-and-drop both add channels to
 * the feed or remove them, always by calling the feed and matching channels by Marker.
 * InitializeAsync creates a child ChannelsViewModel tree and gives it this view model's add and
 * remove commands; CloseAsync unhooks and destroys it. Selection is kept in step both ways through
 * a SelectionSyncManager: tree SelectedItem changes and panel SelectedChannel changes are both
 * pushed into it, and it was built with the two Synchronize methods.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels;

public class FaceRecognitionSettingsViewModel : ViewModelBase, IDropTarget, IDragSource
{
    /// <summary>
    /// Backs the private FaceRecognition model property; every ViewModelToModel("FaceRecognition")
    /// attribute below names that property, so renaming it breaks those mappings.
    /// </summary>
    public static readonly PropertyData FaceRecognitionProperty = RegisterProperty<FaceRecognitionSettingsViewModel, IEventFeed>(
        x => x.FaceRecognition, (IEventFeed?)null);
    /// <summary>
    /// Widget is a second model, so DeviceListWidth can map to it through
    /// ViewModelToModel("Widget").
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public FaceRecognitionWidget Widget
    {
        get => GetValue<FaceRecognitionWidget>(WidgetProperty);
        set => SetValue(WidgetProperty, value);
    }
    public static readonly PropertyData ChannelsViewModelProperty = RegisterProperty<FaceRecognitionSettingsViewModel, ChannelsViewModel>(
        x => x.ChannelsViewModel, (ChannelsViewModel?)null);
    /// <summary>
    /// The read-only Channels property has no setter here; its value comes through the mapping from
    /// the feed model.
    /// </summary>
    public static readonly PropertyData ChannelsProperty = RegisterProperty<FaceRecognitionSettingsViewModel, ReadOnlyObservableCollection<TrackedAnalyticsChannel>>(
        x => x.Channels, (ReadOnlyObservableCollection<TrackedAnalyticsChannel>?)null);
    public static readonly PropertyData SelectedChannelProperty = RegisterProperty<FaceRecognitionSettingsViewModel, TrackedAnalyticsChannel?>(
        x => x.SelectedChannel, (TrackedAnalyticsChannel?)null);
    public static readonly PropertyData MaxEventCountProperty = RegisterProperty<FaceRecognitionSettingsViewModel, int>(
        x => x.MaxEventCount);
    public static readonly PropertyData MaxFaceTrackCountProperty = RegisterProperty<FaceRecognitionSettingsViewModel, int>(
        x => x.MaxFaceTrackCount);
    public static readonly PropertyData IsSetupProperty = RegisterProperty<FaceRecognitionSettingsViewModel, bool>(
        x => x.IsSetup);
    [Model(SupportIEditableObject = false)]
    private IEventFeed FaceRecognition
    {
        get => GetValue<IEventFeed>(FaceRecognitionProperty);
        set => SetValue(FaceRecognitionProperty, value);
    }
    public static readonly PropertyData WidgetProperty = RegisterProperty<FaceRecognitionSettingsViewModel, FaceRecognitionWidget>(
        x => x.Widget, (FaceRecognitionWidget?)null);
    [ViewModelToModel("FaceRecognition")]
    public bool IsAutoAnimating
    {
        get => GetValue<bool>(IsAutoAnimatingProperty);
        set => SetValue(IsAutoAnimatingProperty, value);
    }
    [ViewModelToModel("Widget")]
    public double DeviceListWidth
    {
        get => GetValue<double>(DeviceListWidthProperty);
        set => SetValue(DeviceListWidthProperty, value);
    }
    public static readonly PropertyData IsAutoAnimatingProperty = RegisterProperty<FaceRecognitionSettingsViewModel, bool>(
        x => x.IsAutoAnimating);

    public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<FaceRecognitionSettingsViewModel, double>(
        x => x.DeviceListWidth);

    /// <summary>
    /// Null until InitializeAsync creates it, and null again after CloseAsync.
    /// </summary>
    public ChannelsViewModel ChannelsViewModel { get => GetValue<ChannelsViewModel>(ChannelsViewModelProperty); private set => SetValue(ChannelsViewModelProperty, value); }
    /// <summary>
    /// FindChannel and CanAddChannelForTree search this mapped collection by Marker.
    /// </summary>
    [ViewModelToModel("FaceRecognition")]
    public ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels => GetValue<ReadOnlyObservableCollection<TrackedAnalyticsChannel>>(ChannelsProperty);

    private IViewModelFactory ViewModelFactory { get; }
    private IAnalyticsLinkService AnalyticsLinkService { get; }
    public TrackedAnalyticsChannel? SelectedChannel
    {
        get => GetValue<TrackedAnalyticsChannel>(SelectedChannelProperty);
        set => SetValue(SelectedChannelProperty, value);
    }

    [ViewModelToModel("FaceRecognition")]
    public int MaxEventCount
    {
        get => GetValue<int>(MaxEventCountProperty);
        set => SetValue(MaxEventCountProperty, value);
    }

    [ViewModelToModel("FaceRecognition")]
    public int MaxFaceTrackCount
    {
        get => GetValue<int>(MaxFaceTrackCountProperty);
        set => SetValue(MaxFaceTrackCountProperty, value);
    }
    
    /// <summary>
    /// Defaults to true until the mapping from the feed supplies a value.
    /// </summary>
    public static readonly PropertyData CanAddAnalyticsProperty = RegisterProperty<FaceRecognitionSettingsViewModel, bool>(
        x => x.CanAddAnalytics, true);

    [ViewModelToModel("FaceRecognition")]
    public bool CanAddAnalytics => GetValue<bool>(CanAddAnalyticsProperty);
    
    [ViewModelToModel("FaceRecognition")]
    public bool IsSetup => GetValue<bool>(IsSetupProperty);
    
    public Command<TrackedAnalyticsChannel> RemoveChannelCommand { get; }
    public Command<IServerChannel> AddChannelCommand { get; }
    public Command<IServerChannel> RemoveServerChannelCommand { get; }
    public Command AddAllAnalyzableChannelCommand { get; }
    public Command RemoveAllChannelsCommand { get; }
    public int MinBoundEventCount { get; }
    public int MaxBoundEventCount { get; }
    public FaceRecognitionSettingsViewModel(IEventFeed faceRecognition, IViewModelFactory viewModelFactory, IAnalyticsLinkService analyticsLinkService)
    {
        FaceRecognition = faceRecognition ?? throw new ArgumentNullException(nameof(faceRecognition));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));

        // Built before the commands so selection forwarding works as soon as the child tree
        // exists.
        _selectionSyncManager = new SelectionSyncManager(SynchronizeTreeSelection, SynchronizeVideoPanelSelection);
        // Can-execute allows only non-null channels that pass CanAddChannelInUserListNoAdam and
        // are not tracked yet; the Language strings are the command texts.
        AddChannelCommand = new Command<IServerChannel>(AddChannel, CanAddChannelForTree, Language.AddToEventFeed);
        RemoveChannelCommand = new Command<TrackedAnalyticsChannel>(RemoveChannel);
        RemoveAllChannelsCommand = new Command(RemoveAllChannels, CanRemoveAllChannels);
        RemoveServerChannelCommand = new Command<IServerChannel>(RemoveServerChannel, CanRemoveChannelForTree,  Language.DeleteFromEventFeed);
        AddAllAnalyzableChannelCommand = new Command(AddAllAnalyzableChannels);
        // Event-count bounds are fixed here: 10 to 300 in a 64-bit process, 10 to 100 in a 32-bit
        // one.
        MinBoundEventCount = 10;
        MaxBoundEventCount = Environment.Is64BitProcess ? 300 : 100;
    }

    private bool CanRemoveAllChannels()
    {
        return FaceRecognition.IsSetup;
    }

    private void RemoveAllChannels()
    {
        FaceRecognition.RemoveAllChannels();
    }

    private void AddAllAnalyzableChannels()
    {
        FaceRecognition.AddAnalyticsChannelsByType(AnalyticsModules.FaceRecognition);
    }

    /// <summary>
    /// Pushes a panel selection into the tree by Marker; a null channel passes a null marker.
    /// </summary>
    private void SynchronizeTreeSelection(IMarked? channel)
    {
        ChannelsViewModel.SelectChannel(channel?.Marker);
        ChannelsViewModel.ChannelDisconnectCommand.CanExecute(channel);
        ChannelsViewModel.ChannelConnectCommand.CanExecute(channel);
    }

    /// <summary>
    /// Only a TreeChannelViewModel can resolve to a tracked channel; a folder node, or a channel
    /// the feed does not track, sets SelectedChannel to null. Setting it raises OnPropertyChanged,
    /// which hands it to the sync manager.
    /// </summary>
    private void SynchronizeVideoPanelSelection(TreeObjectViewModel? treeObjectViewModel)
    {
        TrackedAnalyticsChannel? selectedChannel = null;
        if (treeObjectViewModel is TreeChannelViewModel treeChannelViewModel)
        {
            selectedChannel = FindChannel(treeChannelViewModel.Channel.Marker);
        }

        SelectedChannel = selectedChannel;
    }

    /// <summary>
    /// After adding, selects the new entry by its Marker; if the feed did not add it, FindChannel
    /// returns null and the selection is cleared.
    /// </summary>
    private void AddChannel(IServerChannel channel)
    {
        FaceRecognition.AddChannel(channel);
        SelectedChannel = FindChannel(channel.Marker);
    }

    /// <summary>
    /// Linear search that returns the first channel with an equal Marker, or null.
    /// </summary>
    private TrackedAnalyticsChannel? FindChannel(Marker marker)
    {
        return Channels.FirstOrDefault(c => c.Marker == marker);
    }

    private bool CanAddChannelForTree(IServerChannel? channel)
    {
        if (channel is null)
        {
            return false;
        }

        if (!channel.CanAddChannelInUserListNoAdam())
        {
            return false;
        }

        // Stops duplicates: false as soon as any tracked channel has the same Marker.
        return Channels.All(c => c.Marker != channel.Marker);
    }

    private void RemoveServerChannel(IServerChannel channel)
    {
        FaceRecognition.RemoveChannel(channel.Marker);
    }

    private bool CanRemoveChannelForTree(IServerChannel? channel)
    {
        if (channel is null)
        {
            return false;
        }

        // Reads the model's Channels directly rather than the mapped Channels property.
        return FaceRecognition.Channels.Any(c => c.Marker == channel.Marker);
    }

    /// <summary>
    /// The null check keeps a second initialization from creating another tree and subscribing
    /// twice. The tree's connect and disconnect commands are replaced so tree actions add to or
    /// remove from this feed.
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
        return base.InitializeAsync();
    }
        

    /// <summary>
    /// Only SelectedItem changes are forwarded; all other tree property changes are ignored.
    /// </summary>
    private void ChannelsViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "SelectedItem" && ChannelsViewModel is not null)
        {
            _selectionSyncManager.ChannelSelectedItem = ChannelsViewModel.SelectedItem;
        }
    }
        
    /// <summary>
    /// Base processing runs first; a SelectedChannel change is then handed to the sync manager,
    /// which updates the tree.
    /// </summary>
    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.PropertyName == nameof(SelectedChannel))
        {
            _selectionSyncManager.PanelSelectedItem = SelectedChannel;
        }
    }

    /// <summary>
    /// The command parameter may be null; a null parameter does nothing.
    /// </summary>
    private void RemoveChannel(TrackedAnalyticsChannel? channel)
    {
        if (channel is null)
        {
            return;
        }

        FaceRecognition.RemoveChannel(channel.Marker);
    }

    /// <summary>
    /// Copy is offered for an addable channel or for any folder, whatever the folder holds; items
    /// are filtered later, one by one. For other data Effects is left as it was.
    /// </summary>
    void IDropTarget.DragOver(IDropInfo dropInfo)
    {
        if (dropInfo.Data is IServerChannel serverChannel && serverChannel.CanAddChannelInUserListNoAdam())
        {
            dropInfo.Effects = System.Windows.DragDropEffects.Copy;
        }
        else if (dropInfo.Data is FolderStateInfo)
        {
            dropInfo.Effects = System.Windows.DragDropEffects.Copy;
        }
    }

    /// <summary>
    /// Uses the same tests as DragOver, so a channel accepted while dragging is also added on drop.
    /// </summary>
    void IDropTarget.Drop(IDropInfo dropInfo)
    {
        if (dropInfo.Data is IServerChannel serverChannel && serverChannel.CanAddChannelInUserListNoAdam())
        {
            TryAddChannel(serverChannel);
        }
        else if (dropInfo.Data is FolderStateInfo folder)
        {
            TryAddFolderToVideoPanel(folder);
        }
    }

    /// <summary>
    /// Unlike AddChannel, a drop does not change the selection.
    /// </summary>
    private void TryAddChannel(IServerChannel channel)
    {
        FaceRecognition.AddChannel(channel);
    }

    /// <summary>
    /// Walks the folder depth first: addable channels are added, subfolders are walked in turn, and
    /// other items are skipped. Example: a folder holding a channel and a subfolder with two
    /// channels adds all three, provided each passes CanAddChannelInUserListNoAdam.
    /// </summary>
    private void TryAddFolderToVideoPanel(FolderStateInfo folder)
    {
        foreach (object item in folder.Items)
        {
            if (item is IServerChannel serverChannel && serverChannel.CanAddChannelInUserListNoAdam())
            {
                TryAddChannel(serverChannel);
                continue;
            }
            
            if (item is FolderStateInfo childFolder)
            {
                TryAddFolderToVideoPanel(childFolder);
            }
        }
    }
        
    /// <summary>
    /// Unsubscribes before Destroy so the discarded tree raises nothing into this view model;
    /// clearing the property lets a later InitializeAsync build a new one.
    /// </summary>
    protected override Task CloseAsync()
    {
        if (ChannelsViewModel is not null)
        {
            ChannelsViewModel.PropertyChanged -= ChannelsViewModel_PropertyChanged;
            ChannelsViewModel.Destroy();
            ChannelsViewModel = null;
        }

        return base.CloseAsync();
    }

    /// <summary>
    /// Only a TrackedAnalyticsChannel can be dragged; the data carried is its Marker, not the
    /// channel, with a Move effect.
    /// </summary>
    void IDragSource.StartDrag(IDragInfo dragInfo)
    {
        if (dragInfo.SourceItem is TrackedAnalyticsChannel videoChannel)
        {
            dragInfo.Effects = System.Windows.DragDropEffects.Move;
            dragInfo.Data = videoChannel.Marker;
        }
    }

    bool IDragSource.CanStartDrag(IDragInfo dragInfo)
    {
        return dragInfo.SourceItem is TrackedAnalyticsChannel;
    }

    /// <summary>
    /// Called on the source once the drop is done elsewhere; the Marker set in StartDrag removes
    /// that channel from the feed, which completes the move out of this panel.
    /// </summary>
    void IDragSource.Dropped(IDropInfo dropInfo)
    {
        if (dropInfo.Data is Marker marker)
        {
            FaceRecognition.RemoveChannel(marker);
        }
    }

    void IDragSource.DragDropOperationFinished(System.Windows.DragDropEffects operationResult, IDragInfo dragInfo)
    {
    }

    void IDragSource.DragCancelled()
    {
    }

    /// <summary>
    /// Returning true tells the drag-drop library the exception has been handled.
    /// </summary>
    bool IDragSource.TryCatchOccurredException(Exception exception)
    {
        return true;
    }

    /// <summary>
    /// Assigned once in the constructor; it receives selections from both the tree and the panel.
    /// </summary>
    private readonly SelectionSyncManager _selectionSyncManager;
}
