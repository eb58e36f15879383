/*
 * Keeps the panel/grid list selection and the channel tree selection in step. Each setter stores a
 * changed value, compares the panel item's marker with the tree channel's marker, and on a
 * mismatch calls the callback that moves the other view. The _internalChange flag means a write
 * made while a callback runs only stores the value and starts no further sync.
 */
using System;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

public class SelectionSyncManager : NotifyObject
{
    private IMarked? _panelSelectedItem;
    private TreeObjectViewModel? _channelSelectedItem;
    /// <summary>
    /// Set only while a sync callback runs, so nested setter calls skip syncing.
    /// </summary>
    private bool _internalChange;

    public IMarked? PanelSelectedItem
    {
        get => _panelSelectedItem;
        set
        {
            // When SetProperty reports no change, no sync happens.
            if (!SetProperty(ref _panelSelectedItem, value))
                return;

            if (_internalChange)
                return;

            _internalChange = true;
            OnPanelItemSelected(value, _channelSelectedItem);
            _internalChange = false;
        }
    }

    public TreeObjectViewModel? ChannelSelectedItem
    {
        get => _channelSelectedItem;
        set
        {
            if (!SetProperty(ref _channelSelectedItem, value))
                return;

            if (_internalChange)
                return;

            _internalChange = true;
            OnChannelSelected(_panelSelectedItem, value);
            _internalChange = false;
        }
    }

    private Action<IMarked?> SyncTreeSelection { get; }
    private Action<TreeObjectViewModel?> SyncPanelSelection { get; }

    public SelectionSyncManager(Action<IMarked?> syncTreeSelection, Action<TreeObjectViewModel?> syncPanelSelection)
    {
        SyncTreeSelection = syncTreeSelection;
        SyncPanelSelection = syncPanelSelection;
    }

    private static Marker? GetMarker(IMarked? element) => element?.Marker;

    private void OnPanelItemSelected(IMarked? panelSelectedItem, TreeObjectViewModel? channelSelectedItem)
    {
        //Нет отображаемого элемента в списке сеток/панелей
        //Выделенный узел в дереве не соответвует выделенному элементу в списке сеток/панелей
        if (GetMarker(panelSelectedItem) != (channelSelectedItem as TreeChannelViewModel)?.Channel.Marker)
        {
            // A folder node or a null tree selection gives a null channel marker, so it matches
            // only a panel item with a null marker. For example, with a folder selected and a
            // panel item marked M, null differs from M, and the tree is sent to that item.
            SyncTreeSelection?.Invoke(panelSelectedItem);
            // Past this point the markers are equal, for example both null when a folder is
            // selected and the panel item has no marker.
            return;
        }

        // Выделен корневой элемент дерева, отображаемые панели/сетки не пустые
        if (channelSelectedItem is TreeFolderViewModel && panelSelectedItem != null && panelSelectedItem.Marker == null)
        {
            // Обнуляем выделенный объект
            SyncTreeSelection?.Invoke(null);
        }
    }

    private void OnChannelSelected(IMarked? panelSelectedItem, TreeObjectViewModel? channelSelectedItem)
    {
        //Выделенный узел в дереве не соответвует выделенному элементу в списке сеток/панелей
        if (GetMarker(panelSelectedItem) != (channelSelectedItem as TreeChannelViewModel)?.Channel.Marker)
        {
            // This mirrors the panel case: the panel list is moved to the tree node, which may be
            // a folder or null.
            SyncPanelSelection?.Invoke(channelSelectedItem);
            return;
        }

        // Выделен корневой элемент дерева, отображаемые панели/сетки не пустые
        if (channelSelectedItem is TreeFolderViewModel && panelSelectedItem != null)
        {
            // Обнуляем выделенный объект
            SyncPanelSelection?.Invoke(null);
        }
    }
}
