using System.Collections.ObjectModel;
using Catel.IoC;
using Catel.MVVM;
using Catel.Services;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Client.HotKey;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.Tests;
using Xunit;

namespace TelreRex.Client.Tests;

/// <summary>
/// The main window's workspace under App's hot keys manager: the activation that SurveillanceWindow
/// hands to the workspace (WPF's Activated and Deactivated do not run here) lets its next-widget key
/// move the focus.
/// </summary>
public class WorkspaceHotKeysTests
{
    [Fact]
    public void The_next_widget_key_moves_the_focus_only_while_the_window_is_active()
    {
        var dispatcher = Fake<IDispatcherService>.Of(new Dictionary<string, Func<object?[], object?>> { ["BeginInvoke"] = a => { ((Action)a[0]!)(); return null; } });
        var hotKeys = new HotKeysManager(Fake<IHotKeysMapService>.Of(new Dictionary<string, Func<object?[], object?>>()), NullLoggerFactory.Instance, dispatcher);
        var locator = new ServiceLocator();
        locator.RegisterInstance<IViewModelFactory>(new ViewModelFactory(locator.ResolveType<ITypeFactory>()));
        locator.RegisterInstance<IWidgetFactory>(new WorkspaceEditorTests.Plugins());
        locator.RegisterInstance<IHotKeysCommandsProvider>(hotKeys);
        var descriptor = new TestWidgetPlugin().Descriptor;
        var workspace = new Workspace("Main", new WorkspaceLayout(GridSplit.CreateUnsplit()), [descriptor.CreateWidget()]);
        var workspaceViewModel = locator.ResolveType<IViewModelFactory>().CreateViewModel<WorkspaceViewModel>(workspace);
        var next = new HotKeyBinding { CommandName = HotKeys.NextWidget };

        hotKeys.RaiseHotKeyPressed(next);
        Assert.False(workspaceViewModel.WidgetViewModels.Single().IsFocused);

        workspaceViewModel.IsWindowActive = true;
        // a widget added while the window is active takes its activation too
        workspace.AddToRight(descriptor, workspace.Layout.Split.GetLeaves().Single());
        hotKeys.RaiseHotKeyPressed(next);
        Assert.Equal([false, true], workspaceViewModel.WidgetViewModels.Select(w => w.IsFocused));
        Assert.All(workspaceViewModel.WidgetViewModels, w => Assert.True(w.IsWindowActive));

        workspaceViewModel.IsWindowActive = false;
        hotKeys.RaiseHotKeyPressed(next);
        Assert.Equal([false, true], workspaceViewModel.WidgetViewModels.Select(w => w.IsFocused));
    }

    /// <summary>
    /// The user-event key's editor, over a server whose events cannot be read (its request fails
    /// or times out): the saved event is reported as not found, and picking the server again is
    /// still taken and announced.
    /// </summary>
    [Fact]
    public async Task A_user_event_server_whose_events_cannot_be_read_is_still_picked()
    {
        var automation = Fake<IServerAutomation>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["GetAllUserEventsAsync"] = _ => Task.FromException<IReadOnlyList<IAutomationUserEvent>>(new OperationCanceledException())
        });
        var server = Fake<IServer>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["get_Uuid"] = _ => "vs-1", ["get_Name"] = _ => "Gate", ["get_ServerState"] = _ => ServerState.Online,
            ["get_Archive"] = _ => Fake<IServerArchive>.Of(new Dictionary<string, Func<object?[], object?>>()), ["get_Automation"] = _ => automation
        });
        var servers = Fake<IServerProvider>.Of(new Dictionary<string, Func<object?[], object?>> { ["get_Servers"] = _ => new ReadOnlyObservableCollection<IServer>([server]) });
        var binding = new UserEventHotKeyBinding { CommandName = HotKeys.UserEventRun, TargetServerUuid = "vs-1", UserEventId = 3 };
        var viewModel = new UserEventHotKeyBindingViewModel(binding, servers, Fake<IHotKeysMapService>.Of(new Dictionary<string, Func<object?[], object?>>()));

        await viewModel.InitializeViewModelAsync();
        Assert.Same(server, viewModel.TargetServer);
        Assert.True(viewModel.IsUserEventNotFound);

        viewModel.TargetServer = null;
        var announced = new List<string?>();
        viewModel.PropertyChanged += (_, e) => announced.Add(e.PropertyName);
        viewModel.TargetServer = server;
        Assert.Contains(nameof(viewModel.TargetServer), announced);
    }
}
