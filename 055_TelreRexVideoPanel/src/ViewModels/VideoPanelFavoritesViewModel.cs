/*
 * Keeps an ordered list of item view models for a widget's favorite video panels in step with the
 * widget. Items are built from Widget.FavoritesList at construction and rebuilt by diff whenever
 * the widget raises FavoritesCollectionChanged. Drag and drop reorders them, and each Move on the
 * list is copied back into FavoritesList so both keep the same order. Panels removed from the
 * video panel service are also removed from the widget's favorites. Edits share _syncRoot, and
 * Dispose detaches the three subscriptions.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.UICommon.Collections;

namespace TelreRex.VideoPanel.ViewModels;

internal class VideoPanelFavoritesViewModel : ViewModelBase, IDisposable
{
    public static readonly PropertyData SelectedFavoriteVideoPanelItemProperty =
        RegisterProperty<VideoPanelFavoritesViewModel, VideoPanelFavoritesItemViewModel>(x => x.SelectedFavoriteVideoPanelItem);

    public VideoPanelFavoritesItemViewModel SelectedFavoriteVideoPanelItem
    {
        get => GetValue<VideoPanelFavoritesItemViewModel>(SelectedFavoriteVideoPanelItemProperty);
        set => SetValue(SelectedFavoriteVideoPanelItemProperty, value);
    }

    private readonly ObservableCollection<VideoPanelFavoritesItemViewModel> _items;
    public ReadOnlyObservableCollection<VideoPanelFavoritesItemViewModel> Items { get; }

    private readonly CollectionChangedHandler<Client.SDK.VideoPanel> _videoPanelsCollectionChangedHandler;

    private VideoPanelWidget Widget { get; }
    private IViewModelFactory ViewModelFactory { get; }
    private IVideoPanelService VideoPanelService { get; }

    public VideoPanelFavoritesViewModel(
        VideoPanelWidget widget,
        IViewModelFactory viewModelFactory,
        IVideoPanelService videoPanelService)
    {
        Widget = widget ?? throw new ArgumentNullException(nameof(widget));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        VideoPanelService = videoPanelService ?? throw new ArgumentNullException(nameof(videoPanelService));
        _items = GetItems(VideoPanelService.VideoPanels.ToList());
        Items = new ReadOnlyObservableCollection<VideoPanelFavoritesItemViewModel>(_items);
        _videoPanelsCollectionChangedHandler = new CollectionChangedHandler<Client.SDK.VideoPanel>(
            VideoPanelService.VideoPanels,
            // add
            OnVideoPanelAdded,
            OnVideoPanelsRemoved);
        _items.CollectionChanged += ItemsOnCollectionChanged;
        Widget.FavoritesCollectionChanged += WidgetOnFavoritesCollectionChanged;
    }

    private void OnVideoPanelsRemoved(IEnumerable<Client.SDK.VideoPanel> removedVideoPanels)
    {
        // A panel that disappears from the service is dropped from the widget's favorites as well.
        foreach (var removedVideoPanel in removedVideoPanels)
            Widget.RemoveFavorite(removedVideoPanel);
    }

    private void OnVideoPanelAdded(IEnumerable<Client.SDK.VideoPanel> addedVideoPanels)
    {
    }

    /// <summary>
    /// Guards _items and Widget.FavoritesList. Monitor locks are reentrant, so the Move in
    /// OnDragDropTo can take this lock again in ItemsOnCollectionChanged on the same thread.
    /// </summary>
    private readonly object _syncRoot = new();

    public void OnDragDropTo(VideoPanelFavoritesItemViewModel droppedViewModel, VideoPanelFavoritesItemViewModel targetViewModel)
    {
        if (targetViewModel is null)
            return;
        lock (_syncRoot)
        {
            var droppedIndex = _items.IndexOf(droppedViewModel);
            var targetIndex = _items.IndexOf(targetViewModel);
            // If the dropped item is not in this list, or the target has left it, nothing moves.
            if (targetIndex < 0 || droppedIndex < 0)
                return;
            // Move raises a Move collection change, which ItemsOnCollectionChanged mirrors into
            // FavoritesList; moving index 0 to 2 in [A, B, C] gives [B, C, A].
            _items.Move(droppedIndex, targetIndex);
        }
    }

    private void WidgetOnFavoritesCollectionChanged(object sender, EventArgs e)
    {
        lock (_syncRoot)
        {
            // Both lists are copied first, so the lazy toAdd and toRemove queries read snapshots,
            // and removing from _items inside the loop cannot disturb them. For example, favorites
            // [A, C] and items [A, B] remove B and add C.
            var favoritesList = Widget.FavoritesList.ToList();
            var items = _items.ToList();
            var toAdd = favoritesList
                .Where(ID => items.All(model => model.VideoPanelID != ID));
            var toRemove = items.Where(model => !favoritesList.Contains(model.VideoPanelID));
            // CreateItem runs lazily inside the add loop, after the removals. New items are
            // appended at the end, not at their FavoritesList position.
            var addedItems = toAdd.Select(CreateItem);
            foreach (var item in toRemove)
            {
                var videoPanelID = item.VideoPanelID;
                // The selection is cleared first so SelectedFavoriteVideoPanelItem never points at
                // an item that has left Items.
                if (Widget.SelectedVideoPanelID == videoPanelID)
                    SelectedFavoriteVideoPanelItem = null;
                _items.Remove(item);
            }
            foreach (var addedItem in addedItems)
            {
                _items.Add(addedItem);
                // A newly added favorite that is the widget's selected panel becomes the selected
                // item.
                if (Widget.SelectedVideoPanelID == addedItem.VideoPanelID)
                    SelectedFavoriteVideoPanelItem = addedItem;
            }
        }
    }

    private ObservableCollection<VideoPanelFavoritesItemViewModel> GetItems(IEnumerable<Client.SDK.VideoPanel> allVideoPanels)
    {
        // Single throws when a favorite ID matches no panel in the supplied snapshot, or matches
        // more than one.
        return new ObservableCollection<VideoPanelFavoritesItemViewModel>(
            Widget.FavoritesList
                .ToList()
                .Select(id => allVideoPanels.Single(panel => panel.ID == id))
                .Select(CreateItem));
    }

    private void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Move)
        {
            lock (_syncRoot)
            {
                // Applies the same move by index to FavoritesList, which relies on it being in the
                // same order as _items; other actions are not mirrored.
                var value = Widget.FavoritesList[e.OldStartingIndex];
                Widget.FavoritesList.RemoveAt(e.OldStartingIndex);
                Widget.FavoritesList.Insert(e.NewStartingIndex, value);
            }
        }
    }

    private VideoPanelFavoritesItemViewModel CreateItem(string videoPanelID)
    {
        var panel = VideoPanelService.Find(videoPanelID);
        return CreateItem(panel);
    }

    private VideoPanelFavoritesItemViewModel CreateItem(Client.SDK.VideoPanel videoPanel)
    {
        var viewModel = ViewModelFactory.CreateViewModel<VideoPanelFavoritesItemViewModel>(videoPanel);
        // The callback is assigned before ShowTime, so the change raised by setting it finds a
        // handler; SetSpan then writes the value back to the widget.
        viewModel.OnShowTimeChanged = SetSpan;
        // The cast truncates TotalSeconds, so a show time of 90.7 seconds becomes 90.
        viewModel.ShowTime = (int)Widget.GetShowTime(videoPanel).TotalSeconds;
        return viewModel;
    }

    private void SetSpan(VideoPanelFavoritesItemViewModel item)
    {
        // Whole seconds are turned back into a TimeSpan, so 90 stored here becomes 00:01:30 on the
        // widget.
        Widget.SetShowTime(item.VideoPanel, TimeSpan.FromSeconds(item.ShowTime));
    }

    public void Dispose()
    {
        _videoPanelsCollectionChangedHandler.Dispose();
        // An event subscription holds a reference to this view model, so without this the widget
        // would keep it reachable and still updating after disposal.
        Widget.FavoritesCollectionChanged -= WidgetOnFavoritesCollectionChanged;
        _items.CollectionChanged -= ItemsOnCollectionChanged;
    }
}
