using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.Tests;
using Xunit;

namespace TelreRex.Client.Tests;

/// <summary>
/// What the main window's workspace editor does to its workspace, and the widgets the window then
/// shows (WorkspaceViewModel.WidgetViewModels). The editor's view models (WorkspaceEditorViewModel,
/// EditableGridViewModel) name WPF's GridLength and DragDropEffects, which do not load without the
/// desktop framework: here the workspace takes the calls they make, ApplySplit's ChangeLayout with a
/// template's split and a pane's Drop (Replace on its centre, AddToRight on its right edge).
/// </summary>
public class WorkspaceEditorTests
{
    [Fact]
    public void Widgets_dropped_on_the_panes_of_a_2_by_2_layout_stay_in_the_workspace()
    {
        var locator = new ServiceLocator();
        locator.RegisterInstance<IViewModelFactory>(new ViewModelFactory(locator.ResolveType<ITypeFactory>()));
        locator.RegisterInstance<IWidgetFactory>(new Plugins());
        locator.RegisterInstance(Fake<IHotKeysCommandsProvider>.Of(new Dictionary<string, Func<object?[], object?>> { ["add_HotKeyPressed"] = _ => null, ["add_HotKeyReleased"] = _ => null }));
        var workspace = new Workspace("Main", new WorkspaceLayout(GridSplit.CreateUnsplit()), []);
        var workspaceViewModel = locator.ResolveType<IViewModelFactory>().CreateViewModel<WorkspaceViewModel>(workspace);
        var dragged = new TestWidgetPlugin().Descriptor;

        workspace.ChangeLayout(new WorkspaceLayout(WorkspaceLayoutTemplate.Templates.Single(t => t is { Columns: 2, Rows: 2 }).GetSplitForWorkspace()));
        var panes = workspace.Layout.Split.GetLeaves().ToList();
        workspace.Replace(dragged, panes[2]);
        workspace.AddToRight(dragged, panes[0]);

        Assert.Equal(5, workspace.Widgets.Count);
        Assert.Equal([typeof(EmptyWidget), typeof(TestWidget), typeof(EmptyWidget), typeof(TestWidget), typeof(EmptyWidget)],
            workspace.Widgets.Select(w => w.GetType()));
        Assert.Same(workspace.GetWidget(panes[2]), workspace.Widgets[3]);
        Assert.Equal(workspace.Widgets, workspaceViewModel.WidgetViewModels.Select(vm => ((IWidgetViewModel<Widget>)vm).Widget));
    }

    /// <summary>
    /// The plug-ins that App's WidgetFactory finds, of those that load here: the client's own assembly
    /// does not load whole without the desktop framework, so a scan misses its empty widget.
    /// </summary>
    internal sealed class Plugins : IWidgetFactory
    {
        public IReadOnlyList<IWidgetPlugin> WidgetPlugins { get; } = [new EmptyWidgetPlugin(), new TestWidgetPlugin()];

        public Type? GetViewModelType(WidgetDescriptor descriptor) => WidgetPlugins.Single(p => p.Descriptor.Tag == descriptor.Tag).PluginViewModelType;

        public Widget CreateWidget(string widgetTag) => throw new NotSupportedException();
    }
}
