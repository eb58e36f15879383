/*
 * Keeps a folder tree of channel view models built from the channel provider's list, holding only
 * channels whose CanRealtimeVideo is true. Each channel is placed under folders taken from its
 * hierarchy path, and folders are created on demand and removed once emptied. Alongside the tree,
 * a flat list of placed channels backs ChannelsCount, the presentation watcher and name search.
 * Changes to the provider's collection and to each channel's CanRealtimeVideo flag add or remove
 * entries; flag changes are applied through the dispatcher. Sort directions are read from user
 * settings at construction, then written back before every settings save and again on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Catel.Data;
using Catel.Services;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.Play;
using TelreRex.UICommon.Behavior;

namespace TelreRex.Client.Models;

public sealed class TreeObjectModel : NotifyObject, IChannelTree
{
    private readonly ObservableCollection<TreeObjectViewModel> _items = new();
    /// <summary>
    /// Flat list of every channel view model currently in the tree; the watcher observes it, search
    /// scans it and ChannelsCount mirrors its Count.
    /// </summary>
    private readonly ObservableCollection<TreeChannelViewModel> _channelsInTree = new();
    private readonly ObservableCollection<SearchResultViewModel> _searchItems = new();
    private int _channelsCount;
    private string _searchingText = string.Empty;
    private SearchResultViewModel? _searchSelectedItem;
    /// <summary>
    /// Wraps AllChannels so that both list changes and property changes of the contained channels
    /// arrive as events; detached in Dispose.
    /// </summary>
    private readonly Catel.Data.ChangeNotificationWrapper _channelsNotification;

    /// <summary>
    /// Key of the user settings section that sort directions are read from and written to.
    /// </summary>
    private const string SectionName = "ChannelsSettings";
    private List<SortPropertyDirection>? _sortPropertiesDirection;

    public int ChannelsCount
    {
        get => _channelsCount;
        // Set only by the flat-list helpers, which always assign that list's Count.
        private set => SetProperty(ref _channelsCount, value);
    }

    public string SearchingText
    {
        get => _searchingText;
        // Assigning this rebuilds SearchItems through OnPropertyChanged.
        set => SetProperty(ref _searchingText, value);
    }

    public SearchResultViewModel? SearchSelectedItem
    {
        get => _searchSelectedItem;
        // Assigning this reveals and selects the chosen item in the tree through
        // OnPropertyChanged.
        set => SetProperty(ref _searchSelectedItem, value);
    }

    /// <summary>
    /// The constructor never leaves this null; if it is later set to null, Save writes nothing.
    /// </summary>
    public List<SortPropertyDirection>? SortPropertiesDirection
    {
        get => _sortPropertiesDirection;
        set => SetProperty(ref _sortPropertiesDirection, value);
    }

    #region Brokers
    private IChannelsProvider ChannelProvider { get; }
    private IDispatcherService DispatcherService { get; }
    public IUserSettingsStorage UserSettings { get; }

    private IChannelPresentationWatcher ChannelWatcher { get; }
    #endregion

    public ReadOnlyObservableCollection<TreeObjectViewModel> Items { get; }
    public ReadOnlyObservableCollection<SearchResultViewModel> SearchItems { get; }
    
    private ChannelsSettings ChannelsSettings { get; }

    public TreeObjectModel(
        IChannelsProvider channelProvider,
        IChannelPresentationWatcher channelWatcher,
        IDispatcherService dispatcherService,
        IUserSettingsStorage userSettings)
    {
        ChannelProvider = channelProvider ?? throw new ArgumentNullException(nameof(channelProvider));
        ChannelWatcher = channelWatcher ?? throw new ArgumentNullException(nameof(channelWatcher));
        DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
        UserSettings = userSettings ?? throw new ArgumentNullException(nameof(userSettings));
        // Every save of user settings first writes the current sort directions into this class's
        // section.
        UserSettings.BeforeSave += Settings_BeforeSave;

        // Read-only wrappers over the private collections: callers see every change but can only
        // alter them through this class.
        Items = new ReadOnlyObservableCollection<TreeObjectViewModel>(_items);
        SearchItems = new ReadOnlyObservableCollection<SearchResultViewModel>(_searchItems);

        // Construct initial channel tree with the actual list of active channels.
        ConstructChannelsTree(ChannelProvider.AllChannels);
        // The watcher receives the same collection instance that AddChannelInTree and
        // RemoveChannelInTree later modify.
        ChannelWatcher.Watch(_channelsInTree);

        // Lifetime of this window is 1:1 with the main app.
        _channelsNotification = new ChangeNotificationWrapper(ChannelProvider.AllChannels);
        // List changes drive embedding and removal; of the item property changes, only
        // CanRealtimeVideo is acted on.
        _channelsNotification.CollectionChanged += Channels_CollectionChanged;
        _channelsNotification.CollectionItemPropertyChanged += Channel_PropertyChanged;
        
        // With no stored section, the factory supplies a fresh ChannelsSettings; a null
        // SortPropertyDirections array becomes an empty list.
        ChannelsSettings = Deserialize();
        SortPropertiesDirection = ChannelsSettings.SortPropertyDirections != null ? ChannelsSettings.SortPropertyDirections.ToList() : new List<SortPropertyDirection>();
    }

    private void Settings_BeforeSave(object sender, EventArgs e)
    {
        Save();
    }

    /// <summary>
    /// Builds a new ChannelsSettings holding only the sort directions, instead of updating the
    /// instance loaded at startup.
    /// </summary>
    private void Save()
    {
        if(SortPropertiesDirection == null)
        {
            return;
        }

        var settings = new ChannelsSettings
        {
            SortPropertyDirections = SortPropertiesDirection.ToArray()
        };

        UserSettings.Serialize(settings, SectionName);
    }

    private ChannelsSettings Deserialize()
    {
        return UserSettings.Deserialize(SectionName, () => new ChannelsSettings());
    }

    /// <summary>
    /// Only CanRealtimeVideo matters. On the UI thread, tree membership is compared with the flag:
    /// a channel absent from the tree is embedded if it now qualifies, a present one is taken out
    /// if it no longer does, and when the two already agree nothing changes.
    /// </summary>
    private void Channel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(IServerChannel.CanRealtimeVideo))
            return;

        // Listbox modifications must be executed on UI thread.
        DispatcherService.BeginInvoke(() =>
        {
            var channel = (IServerChannel) sender!;
            // IsMatch locates the view model that already represents this channel in the flat
            // list.
            if (!_channelsInTree.Any(x => x.IsMatch(channel)))
            {
                // Add new channel.
                if (CanAddChannel(channel))
                {
                    EmbedChannel(channel);
                }
            }
            else
            {
                // Remove embedded channel.
                if (!CanAddChannel(channel))
                {
                    TakeoutChannel(channel);
                }
            }
        }, true);
    }

    /// <summary>
    /// The base notification is raised first; then a new SearchSelectedItem is revealed and
    /// selected, or new SearchingText rebuilds the suggestions.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == nameof(SearchSelectedItem))
        {
            SelectTreeViewItem(SearchSelectedItem);
            return;
        }

        if (propertyName is nameof(SearchingText))
        {
            UpdateSuggestions(SearchingText);
        }
    }

    /// <summary>
    /// Keeps the tree in step with the provider's list. Added channels are embedded only if they
    /// qualify. Removed channels are taken out, which does nothing for one never embedded. Reset
    /// disposes the whole tree and rebuilds it from the sender. Replace and Move leave the tree
    /// untouched, and any other action throws.
    /// </summary>
    private void Channels_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (IServerChannel channel in e.NewItems!)
                {
                    if (CanAddChannel(channel))
                    {
                        EmbedChannel(channel);
                    }
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (IServerChannel channel in e.OldItems!)
                {
                    TakeoutChannel(channel);
                }

                break;

            case NotifyCollectionChangedAction.Reset:
            {
                ClearItems();
                // ClearItems must run first, because ConstructChannelsTree only adds and would
                // duplicate the existing entries.
                ConstructChannelsTree((IReadOnlyCollection<IServerChannel>)sender!);

                break;
            }

            case NotifyCollectionChangedAction.Replace:
            case NotifyCollectionChangedAction.Move:
                return;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Only adds qualifying channels; existing entries are not cleared, so a rebuild has to clear
    /// the tree beforehand.
    /// </summary>
    private void ConstructChannelsTree(IReadOnlyCollection<IServerChannel> channels)
    {
        foreach (var channel in channels)
        {
            if (CanAddChannel(channel))
            {
                EmbedChannel(channel);
            }
        }
    }

    /// <summary>
    /// The single membership rule, shared by the initial build, list changes and property changes.
    /// </summary>
    private bool CanAddChannel(IServerChannel channel)
    {
        return channel.CanRealtimeVideo;
    }

    /// <summary>Insert channel and all it's parent folders.</summary>
    private void EmbedChannel(IServerChannel channel)
    {
        // Walks the hierarchy path from the root. For the path ["Site", "Floor1"], "Site" is found
        // or created among the root items, "Floor1" is found or created inside it, and the channel
        // is placed under "Floor1". An empty path creates a new root folder named Unknown on each
        // call, so two channels without a path get separate Unknown folders.
        var path = channel.Hierarchy.Path;
        TreeFolderViewModel? parentFolder = null;
        if (path.Count > 0)
        {
            ICollection<TreeObjectViewModel> collection = _items;
            foreach (var folderName in path)
            {
                parentFolder = FindOrAddFolder(parentFolder, collection, folderName);
                collection = parentFolder.SubElements;
            }
        }
        else
        {
            parentFolder = CreateFolder("Unknown", null);
            _items.Add(parentFolder);
        }

        // The channel is registered in two places: its folder, for display, and the flat list that
        // drives the count, watcher and search.
        if (parentFolder != null)
        {
            var tChn = CreateChannel(channel, parentFolder);
            parentFolder.SubElements.Add(tChn);
            AddChannelInTree(tChn);
        }
    }

    /// <summary>
    /// Returns the existing folder of that name at this level, or creates one under parentFolder
    /// and appends it to the level.
    /// </summary>
    private static TreeFolderViewModel FindOrAddFolder(TreeFolderViewModel? parentFolder, ICollection<TreeObjectViewModel> elements, string folderName)
    {
        var treeFlders = FindFolder(elements, folderName);

        if (treeFlders == null)
        {
            treeFlders = CreateFolder(folderName, parentFolder);
            elements.Add(treeFlders);
        }

        return treeFlders;
    }

    /// <summary>
    /// Filters by name and then keeps only folders, so a channel with the same name never counts as
    /// the folder.
    /// </summary>
    private static TreeFolderViewModel? FindFolder(ICollection<TreeObjectViewModel> elements, string folderName)
    {
        return elements.Where(f => f.Name == folderName).OfType<TreeFolderViewModel>().FirstOrDefault();
    }

    private static TreeFolderViewModel CreateFolder(string folderName, TreeObjectViewModel? parent)
    {
        return new TreeFolderViewModel(folderName) {Parent = parent};
    }

    private static TreeChannelViewModel CreateChannel(IServerChannel channel, TreeObjectViewModel parent)
    {
        return new TreeChannelViewModel(channel) {Parent = parent};
    }

    /// <summary>
    /// Removes the channel's view model, then prunes folders left empty. GetParents lists ancestors
    /// nearest first, so the first entry is the direct folder. If the channel is the only entry
    /// under Site/Floor1, Floor1 becomes empty and is removed from Site, then Site becomes empty
    /// and is removed from the root items.
    /// </summary>
    private void TakeoutChannel(IServerChannel channel)
    {
        // A channel missing from the flat list, for example one never embedded because it failed
        // CanAddChannel, returns here with nothing changed.
        var channelVm = _channelsInTree.FirstOrDefault(x => x.IsMatch(channel));

        if (channelVm == null)
        {
            return;
        }

        var parents = GetParents(channelVm);
        var parentFolder = parents.FirstOrDefault();
        // With no parent folder, the channel itself sits at the root and is removed from the root
        // list.
        if (parentFolder == null)
        {
            _items.Remove(channelVm);
        }
        else
        {
            parentFolder.SubElements.Remove(channelVm);
        }

        channelVm.Dispose();

        RemoveChannelInTree(channelVm);

        // Nearest-first order matters: each folder is checked after its emptied child has already
        // been removed from it.
        foreach (var folder in parents)
        {
            if (folder.SubElements.Count == 0)
            {
                if (folder.Parent is TreeFolderViewModel p)
                {
                    p.SubElements.Remove(folder);
                }
                else
                {
                    _items.Remove(folder);
                }
            }
        }
    }

    /// <summary>
    /// GetParents returns ancestors nearest first; reversing hands the search result its folders in
    /// root-to-leaf order.
    /// </summary>
    private static SearchResultViewModel GetSearchResult(TreeChannelViewModel treeChannel)
    {
        var parentFolders = GetParents(treeChannel);

        parentFolders.Reverse();

        return new SearchResultViewModel(treeChannel, parentFolders);
    }

    /// <summary>
    /// Follows Parent links up to the root; every ancestor is cast to a folder, and the cast throws
    /// if one is not.
    /// </summary>
    private static List<TreeFolderViewModel> GetParents(TreeObjectViewModel treeObj)
    {
        var parents = new List<TreeFolderViewModel>();
        var parent = treeObj.Parent;
        while (parent != null)
        {
            parents.Add((TreeFolderViewModel) parent);
            parent = parent.Parent;
        }

        return parents;
    }

    private bool RemoveTreeObjectByChannel(IServerChannel channel, ICollection<TreeObjectViewModel> treeObject)
    {
        var bRemoved = false;
        List<TreeObjectViewModel>? emptyFolders = null;
        foreach (var obj in treeObject)
        {
            if (obj is TreeChannelViewModel tChn)
            {
                if (tChn.IsMatch(channel))
                {
                    treeObject.Remove(tChn);
                    tChn.Dispose();
                    RemoveChannelInTree(tChn);
                    return true;
                }

                if (tChn.SubElements.Count > 0)
                {
                    bRemoved |= RemoveTreeObjectByChannel(channel, tChn.SubElements);
                }
            }
            else if (obj is TreeFolderViewModel tFld)
            {
                if (tFld.SubElements.Count > 0)
                {
                    bRemoved |= RemoveTreeObjectByChannel(channel, tFld.SubElements);
                    if (tFld.SubElements.Count == 0 && bRemoved)
                    {
                        emptyFolders ??= new List<TreeObjectViewModel>();
                        emptyFolders.Add(tFld);
                    }
                }
            }
        }

        if (emptyFolders != null)
        {
            foreach (var f in emptyFolders) treeObject.Remove(f);
        }

        return bRemoved;
    }

    /// <summary>
    /// A null marker returns null without searching; otherwise returns the first channel, depth
    /// first, whose Marker compares equal with ==.
    /// </summary>
    public TreeObjectViewModel? FindChannel(Marker marker)
    {
        return marker == null ? null : FindFirst(_items, x => x is TreeChannelViewModel item && item.Channel.Marker == marker);
    }

    /// <summary>
    /// Pre-order depth-first search: each item is tested before its descendants, and only folders
    /// are descended into.
    /// </summary>
    private static TreeObjectViewModel? FindFirst(IReadOnlyCollection<TreeObjectViewModel> items, Predicate<TreeObjectViewModel> predicate)
    {
        foreach (var obj in items)
        {
            if (predicate(obj)) return obj;
            if (obj is TreeFolderViewModel && obj.SubElements.Count > 0)
            {
                var item = FindFirst(obj.SubElements, predicate);
                if (item != null) return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Clears and rebuilds the suggestions from the flat channel list, keeping channels whose Name
    /// passes ContainsIgnoreCase with the filter; null or empty text leaves the list empty.
    /// </summary>
    private void UpdateSuggestions(string filter)
    {
        _searchItems.Clear();
        if (string.IsNullOrEmpty(filter))
        {
            return;
        }

        foreach (var chnVM in _channelsInTree)
        {
            if (chnVM.Name.ContainsIgnoreCase(filter))
            {
                var searchResult = GetSearchResult(chnVM);
                _searchItems.Add(searchResult);
            }
        }
    }

    /// <summary>
    /// Every ancestor folder is shown and expanded before the item is shown and selected, so the
    /// selection is never inside a collapsed branch.
    /// </summary>
    private static void SelectTreeViewItem(SearchResultViewModel? searchResult)
    {
        if (searchResult == null)
            return;
        foreach (var folderItem in searchResult.Parents)
        {
            folderItem.IsVisible = true;
            folderItem.IsExpanded = true;
        }
        
        searchResult.Item.IsVisible = true;
        searchResult.Item.IsSelected = true;
    }

    private static void SaveExpands(IReadOnlyCollection<TreeObjectViewModel> source, IList<TreeFolderViewModel> expandedFolders)
    {
        if (expandedFolders == null) throw new ArgumentNullException(nameof(expandedFolders));
        foreach (var tFld in source.OfType<TreeFolderViewModel>())
        {
            if (tFld.SubElements.Count == 0)
                continue;
            if (tFld.IsExpanded)
                expandedFolders.Add(tFld);
            SaveExpands(tFld.SubElements, expandedFolders);
        }
    }

    private static void RestoreExpands(IReadOnlyCollection<TreeObjectViewModel> source, IReadOnlyList<TreeFolderViewModel> expandedFolders)
    {
        if (expandedFolders == null) throw new ArgumentNullException(nameof(expandedFolders));
        foreach (var tFld in source.OfType<TreeFolderViewModel>())
        {
            if (tFld.SubElements.Count == 0) continue;
            tFld.IsExpanded = expandedFolders.Contains(tFld);
            RestoreExpands(tFld.SubElements, expandedFolders);
        }
    }

    private static void SetAllSubElementVisible(TreeObjectViewModel folder)
    {
        foreach (var item in folder.SubElements)
        {
            item.IsVisible = true;
            if (item is TreeFolderViewModel tFw)
            {
                tFw.IsExpanded = true;
                SetAllSubElementVisible(tFw);
            }
        }
    }

    /// <summary>
    /// Sets the flag on the given node and, recursively, on every descendant folder; channels are
    /// not changed.
    /// </summary>
    public static void SetAllSubExpanded(TreeObjectViewModel folder, bool isExpanded)
    {
        folder.IsExpanded = isExpanded;
        foreach (var item in folder.SubElements)
        {
            if (item is TreeFolderViewModel folderItem)
            {
                SetAllSubExpanded(folderItem, isExpanded);
            }
        }
    }

    private static int GetChannelsCount(IEnumerable<TreeObjectViewModel> items)
    {
        var count = 0;
        foreach (var item in items)
        {
            if (item is TreeFolderViewModel folder)
            {
                count += GetChannelsCount(folder.SubElements);
            }
            else if (item is TreeChannelViewModel)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Only root items are disposed directly; then the tree and the flat list are both cleared,
    /// which sets ChannelsCount to zero.
    /// </summary>
    private void ClearItems()
    {
        foreach (var item in _items)
        {
            item.Dispose();
        }

        _items.Clear();
        ClearChannelsInTree();
    }

    /// <summary>
    /// All changes to the flat list go through these three helpers, so ChannelsCount always equals
    /// its Count.
    /// </summary>
    private void AddChannelInTree(TreeChannelViewModel channel)
    {
        _channelsInTree.Add(channel);
        ChannelsCount = _channelsInTree.Count;
    }

    private void RemoveChannelInTree(TreeChannelViewModel channel)
    {
        _channelsInTree.Remove(channel);
        ChannelsCount = _channelsInTree.Count;
    }

    private void ClearChannelsInTree()
    {
        _channelsInTree.Clear();
        ChannelsCount = _channelsInTree.Count;
    }
    
    /// <summary>
    /// Detaches from channel events before tearing down, then disposes the watcher and the tree.
    /// Sort settings are written once more after leaving BeforeSave.
    /// </summary>
    public void Dispose()
    {
        _channelsNotification.CollectionItemPropertyChanged -= Channel_PropertyChanged;
        _channelsNotification.CollectionChanged -= Channels_CollectionChanged;
        _channelsNotification.UnsubscribeFromAllEvents();

        ChannelWatcher.Dispose();

        // Dispose all items in tree (disposing part of tree will break things).
        ClearItems();
        UserSettings.BeforeSave -= Settings_BeforeSave;
        Save();
    }
}
