/*
 * Runs multi-step navigation shortcuts across registered nodes, allowing one node per type. A
 * shortcut fills a queue of (node type, value) steps and starts selection on the main window. Each
 * time a node is added or replaced, the front step is tried on a registered node of that type.
 * Success dequeues the step, failure drops the whole path, and a missing node leaves the step
 * waiting for a later registration.
 */
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.ViewModels;
using TelreRex.Configurator.ViewModels.TreeElements;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace TelreRex.Configurator.UiServices;

public class ShortcutService : IShortcutService
{
    readonly ObservableCollection<IShortcutNode> _shortcutNodes;
    readonly Queue<(Type, object?)> _shortcutQueue;

    public ShortcutService()
    {
        _shortcutQueue = new();
        _shortcutNodes = new();
        _shortcutNodes.CollectionChanged += ShortcutNodes_CollectionChanged;
    }

    public void ShortcutToSelectedCameraSecurity() 
    {
        MainWindowViewModel? mainWindow = _shortcutNodes.OfType<MainWindowViewModel>().FirstOrDefault();
        // Acts only when exactly one item is selected and that item is a channel, and replaces any
        // earlier queue with a three-step path that ends at that channel's id.
        if (mainWindow is not null && mainWindow.SelectedItemsViewModels.Count == 1)
        {
            if (mainWindow.SelectedItemsViewModels.First() is not ChannelInTreeViewModel device)
                return;

            _shortcutQueue.Clear();

            _shortcutQueue.Enqueue((typeof(ServerConfiguratorViewModel), typeof(ServerSecurityRootConfigurationsDescriptor)));
            _shortcutQueue.Enqueue((typeof(VideoServerSecurityRootViewModel), typeof(VideoServerSecuritySettingsDescriptor)));
            _shortcutQueue.Enqueue((typeof(VideoServerSecuritySettingsViewModel), device.Model.ChannelId));
            
            mainWindow.SelectShortcut(device.Model);
        }
    }

    void ShortcutNodes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
        {
            CheckAndAdvanceQueue();
        }
    }

    void CheckAndAdvanceQueue()
    {
        if (_shortcutQueue.Count == 0)
        {
            return;
        }

        (Type nodeType, object? value) = _shortcutQueue.Peek();
        IShortcutNode? node = _shortcutNodes.FirstOrDefault(x => nodeType.IsInstanceOfType(x));

        if (node is null)
        {
            return;
        }

        if (node.SelectShortcut(value))
        {
            _shortcutQueue.Dequeue();
        }
        else
        {
            _shortcutQueue.Clear();
        }
    }

    public void Register(IShortcutNode node)
    {
        Type nodeType = node.GetType();
        // A node is rejected when an existing node is an instance of its type, so a subclass
        // registered first blocks its base type, but not the reverse.
        if (_shortcutNodes.Any(x => nodeType.IsInstanceOfType(x)))
        {
            throw new ArgumentException(Localization.ShortcutNodeDuplicateTypeException, nameof(node));
        }

        _shortcutNodes.Add(node);
    }

    public void Unregister(IShortcutNode node)
    {
        _shortcutNodes.Remove(node);
    }
}
