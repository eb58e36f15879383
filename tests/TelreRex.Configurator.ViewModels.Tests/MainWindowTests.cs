using System.Collections.ObjectModel;
using Catel.Collections;
using Catel.IoC;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Configurator.SDK.Config;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Configurator.Services;
using TelreRex.Configurator.ViewModels.Configurators;
using TelreRex.Configurator.ViewModels.TreeElements;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Tests;
using TelreRex.UICommon.Controls.TreeListView;
using Xunit;

namespace TelreRex.Configurator.ViewModels.Tests;

/// <summary>
/// The main window's tree: a node that arrives after the window opens is selected by a click and
/// with another by Ctrl+click, as the nodes of the start are.
/// </summary>
public class MainWindowTests
{
    /// <summary>
    /// The tree's collections report an insert as one reset without items, as when a server's channels
    /// arrive. A server's node and the session need WPF (BindingOperations, WindowState), which does not
    /// run here: the channels' nodes stand at the top of the tree, and without a session the window's
    /// start fails once it follows the tree.
    /// </summary>
    [Fact]
    public async Task Nodes_that_arrive_in_a_reset_are_selected_and_dropped_once_gone()
    {
        using var standIn = new StandIn();
        var channels = await RecordingModeTests.ConnectAsync(standIn);
        var factory = ServiceLocator.Default.ResolveType<IViewModelFactory>();
        var dispatcher = ServiceLocator.Default.ResolveType<IDispatcherService>();
        var host = new Host();
        var window = new MainWindowViewModel(host, factory, dispatcher, host, host, new EnterpriseControlService(), host);
        await Assert.ThrowsAsync<NullReferenceException>(window.InitializeViewModelAsync);
        var nodes = channels.Take(2).Select(channel => new VideoChannelInTreeViewModel(channel, factory, dispatcher)).ToArray();
        var tree = (FastObservableCollection<ITreeNodeViewModel>)window.Servers;

        tree.AddItems([nodes[0]]);
        tree.AddItems([nodes[1]]);
        nodes[0].IsSelected = true;
        Assert.Same(channels[0], Assert.IsType<SingleConfiguratorViewModel>(window.Configurator).ConfigureObject);
        nodes[1].IsSelected = true;
        Assert.IsType<MultipleConfiguratorViewModel>(window.Configurator);

        // A node gone in a reset leaves the selection, and is followed no more (it was followed once).
        tree.RemoveItems([nodes[0]]);
        Assert.Equal([nodes[1]], window.SelectedItemsViewModels);
        nodes[0].IsSelected = false;
        nodes[0].IsSelected = true;
        Assert.Equal([nodes[1]], window.SelectedItemsViewModels);
    }

    /// <summary>
    /// No servers, no session, no shortcuts and no dialogs.
    /// </summary>
    private sealed class Host : IServersProvider<IVideoServer>, IDataModel<ISession>, IShortcutService, IDialogService
    {
        public IEnumerable<IVideoServer> Servers { get; } = new ObservableCollection<IVideoServer>();
        IEnumerable<IServer> IServersProvider.Servers => Servers;
        public ISession Data => null!;
        public IVideoServer AddServer(string host, uint port, string password, int index = -1) => throw new NotSupportedException();
        public void Remove(IVideoServer server) => throw new NotSupportedException();
        public void TryToConnect(IVideoServer server) => throw new NotSupportedException();
        public int IndexOf(IVideoServer server) => -1;
        public void ChangeConnectionPoint(IVideoServer server, string newHost, uint newPort) => throw new NotSupportedException();
        public void MoveServer(int serverIndex, int newIndex) => throw new NotSupportedException();
        public void OrderByName(bool ascending = true) => throw new NotSupportedException();
        public void OrderByHost(bool ascending = true) => throw new NotSupportedException();
        public void Save() => throw new NotSupportedException();
        public void ShortcutToSelectedCameraSecurity() => throw new NotSupportedException();
        public void Register(IShortcutNode node) => throw new NotSupportedException();
        public void Unregister(IShortcutNode node) => throw new NotSupportedException();
        public Task<object> ShowDialogAsync(IDialogViewModel viewModel, string dialogHostId, CancellationToken cancellationToken) => throw new NotSupportedException();
    }
}
