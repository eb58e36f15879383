using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using TelreRex.Client.Models;

namespace TelreRex.Client.SDK;

/// <summary>
/// A workspace of a window: its name, the layout of its panes and a widget for each pane, Widgets[i]
/// being in the i-th pane of Layout.Split.GetLeaves(). The editor replaces widgets, adds new ones
/// beside a pane or the whole layout, moves panes (also from another workspace) and removes them.
/// </summary>
[DataContract(Namespace = "")]
public class Workspace : NotifyObject
{
    [DataMember(Name = nameof(Name))]
    private string _name;

    [DataMember(Name = nameof(Layout))]
    private WorkspaceLayout _layout;

    [DataMember(Name = nameof(Widgets))]
    private ObservableCollection<Widget> _widgets;

    public Workspace(string name, WorkspaceLayout layout, IEnumerable<Widget> widgets)
    {
        _name = name ?? throw new ArgumentNullException(nameof(name));
        _layout = layout ?? throw new ArgumentNullException(nameof(layout));
        _widgets = new ObservableCollection<Widget>(widgets ?? []);
        FitWidgets();
    }

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public WorkspaceLayout Layout
    {
        get => _layout;
        private set => SetProperty(ref _layout, value);
    }

    public ObservableCollection<Widget> Widgets => _widgets;

    /// <summary>
    /// Takes the layout; the widgets stay in their order, one per pane.
    /// </summary>
    public void ChangeLayout(WorkspaceLayout layout)
    {
        Layout = layout ?? throw new ArgumentNullException(nameof(layout));
        FitWidgets();
    }

    /// <summary>
    /// The widget of a pane; null for a pane not of this workspace.
    /// </summary>
    public Widget? GetWidget(GridSplit pane)
    {
        var index = IndexOf(pane);
        return index < 0 ? null : Widgets[index];
    }

    public void Replace(WidgetDescriptor descriptor, GridSplit target)
    {
        var index = IndexOf(target);
        if (index >= 0)
            Widgets[index] = descriptor.CreateWidget();
    }

    public void AddToTop(WidgetDescriptor descriptor, GridSplit target) => AddBeside(descriptor.CreateWidget(), target, SplitState.HorizontalSplit, true);

    public void AddToBottom(WidgetDescriptor descriptor, GridSplit target) => AddBeside(descriptor.CreateWidget(), target, SplitState.HorizontalSplit, false);

    public void AddToLeft(WidgetDescriptor descriptor, GridSplit target) => AddBeside(descriptor.CreateWidget(), target, SplitState.VerticalSplit, true);

    public void AddToRight(WidgetDescriptor descriptor, GridSplit target) => AddBeside(descriptor.CreateWidget(), target, SplitState.VerticalSplit, false);

    public void AddToRootTop(WidgetDescriptor descriptor) => AddBeside(descriptor.CreateWidget(), Layout.Split, SplitState.HorizontalSplit, true);

    public void AddToRootBottom(WidgetDescriptor descriptor) => AddBeside(descriptor.CreateWidget(), Layout.Split, SplitState.HorizontalSplit, false);

    public void AddToRootLeft(WidgetDescriptor descriptor) => AddBeside(descriptor.CreateWidget(), Layout.Split, SplitState.VerticalSplit, true);

    public void AddToRootRight(WidgetDescriptor descriptor) => AddBeside(descriptor.CreateWidget(), Layout.Split, SplitState.VerticalSplit, false);

    public void MoveToTop(GridSplit source, GridSplit target, Workspace sourceWorkspace) => MoveBeside(source, target, sourceWorkspace, SplitState.HorizontalSplit, true);

    public void MoveToBottom(GridSplit source, GridSplit target, Workspace sourceWorkspace) => MoveBeside(source, target, sourceWorkspace, SplitState.HorizontalSplit, false);

    public void MoveToLeft(GridSplit source, GridSplit target, Workspace sourceWorkspace) => MoveBeside(source, target, sourceWorkspace, SplitState.VerticalSplit, true);

    public void MoveToRight(GridSplit source, GridSplit target, Workspace sourceWorkspace) => MoveBeside(source, target, sourceWorkspace, SplitState.VerticalSplit, false);

    public void MoveToRootTop(GridSplit source, Workspace sourceWorkspace) => MoveBeside(source, null, sourceWorkspace, SplitState.HorizontalSplit, true);

    public void MoveToRootBottom(GridSplit source, Workspace sourceWorkspace) => MoveBeside(source, null, sourceWorkspace, SplitState.HorizontalSplit, false);

    public void MoveToRootLeft(GridSplit source, Workspace sourceWorkspace) => MoveBeside(source, null, sourceWorkspace, SplitState.VerticalSplit, true);

    public void MoveToRootRight(GridSplit source, Workspace sourceWorkspace) => MoveBeside(source, null, sourceWorkspace, SplitState.VerticalSplit, false);

    /// <summary>
    /// The two panes exchange their widgets (the other pane may be of another workspace).
    /// </summary>
    public void SwapSplitsContents(GridSplit other, Workspace otherWorkspace, GridSplit target)
    {
        var otherIndex = otherWorkspace.IndexOf(other);
        var targetIndex = IndexOf(target);
        if (otherIndex < 0 || targetIndex < 0 || (ReferenceEquals(otherWorkspace, this) && otherIndex == targetIndex))
            return;

        var otherWidget = otherWorkspace.Widgets[otherIndex];
        var targetWidget = Widgets[targetIndex];
        otherWorkspace.Widgets[otherIndex] = new EmptyWidget();
        Widgets[targetIndex] = otherWidget;
        otherWorkspace.Widgets[otherIndex] = targetWidget;
    }

    /// <summary>
    /// Removes the pane and its widget: the other half of its parent takes the parent's place. The
    /// last pane is not removed; its widget becomes an empty one.
    /// </summary>
    public void RemoveWidget(GridSplit pane) => TakeWidget(pane);

    private Widget? TakeWidget(GridSplit pane)
    {
        var index = IndexOf(pane);
        if (index < 0)
            return null;

        var widget = Widgets[index];
        var parent = pane.Parent;
        if (parent == null)
        {
            Widgets[index] = new EmptyWidget();
            return widget;
        }

        var widgetsByPane = MapWidgets();
        widgetsByPane.Remove(pane);
        var sibling = ReferenceEquals(parent.Child1, pane) ? parent.Child2! : parent.Child1!;
        var siblingWidget = sibling.IsLeaf ? widgetsByPane.GetValueOrDefault(sibling) : null;
        parent.SetChildren(sibling.SplitState, sibling.Child1, sibling.Child2, sibling.Coeff);
        if (parent.IsLeaf && siblingWidget != null)
            widgetsByPane[parent] = siblingWidget;
        ApplyWidgets(widgetsByPane);
        return widget;
    }

    private void MoveBeside(GridSplit source, GridSplit? target, Workspace sourceWorkspace, SplitState splitState, bool first)
    {
        if (ReferenceEquals(source, target))
            return;

        // Taking the source out puts its parent in the place of its other half, which may be the
        // target.
        var sourceParent = source.Parent;
        var targetIsSibling = target != null && sourceParent != null && ReferenceEquals(target.Parent, sourceParent);
        var widget = sourceWorkspace.TakeWidget(source);
        if (widget == null)
            return;

        AddBeside(widget, targetIsSibling ? sourceParent! : target ?? Layout.Split, splitState, first);
    }

    /// <summary>
    /// Splits the pane (or the whole layout) in two: the new widget goes first (top or left) or
    /// second, what the pane held goes to the other half.
    /// </summary>
    private void AddBeside(Widget widget, GridSplit target, SplitState splitState, bool first)
    {
        if (!IsInLayout(target))
            return;

        var widgetsByPane = MapWidgets();
        GridSplit moved;
        if (target.IsLeaf)
        {
            moved = GridSplit.CreateUnsplit();
            if (widgetsByPane.Remove(target, out var targetWidget))
                widgetsByPane[moved] = targetWidget;
        }
        else
        {
            moved = GridSplit.CreateSplit(target.SplitState, target.Child1!, target.Child2!, target.Coeff);
        }

        var added = GridSplit.CreateUnsplit();
        widgetsByPane[added] = widget;
        target.SetChildren(splitState, first ? added : moved, first ? moved : added);
        ApplyWidgets(widgetsByPane);
    }

    private bool IsInLayout(GridSplit pane)
    {
        var node = pane;
        while (node.Parent != null)
            node = node.Parent;
        return ReferenceEquals(node, Layout.Split);
    }

    private int IndexOf(GridSplit pane) => Layout.Split.GetLeaves().ToList().IndexOf(pane);

    private Dictionary<GridSplit, Widget> MapWidgets()
    {
        var leaves = Layout.Split.GetLeaves().ToList();
        var map = new Dictionary<GridSplit, Widget>();
        for (var i = 0; i < leaves.Count && i < Widgets.Count; i++)
            map[leaves[i]] = Widgets[i];
        return map;
    }

    /// <summary>
    /// Puts the widgets in the order of the panes, keeping the widget objects (and so their view
    /// models) that stay.
    /// </summary>
    private void ApplyWidgets(Dictionary<GridSplit, Widget> widgetsByPane)
    {
        var target = Layout.Split.GetLeaves().Select(leaf => widgetsByPane.GetValueOrDefault(leaf) ?? new EmptyWidget()).ToList();
        for (var i = Widgets.Count - 1; i >= 0; i--)
        {
            if (!target.Contains(Widgets[i]))
                Widgets.RemoveAt(i);
        }

        for (var i = 0; i < target.Count; i++)
        {
            var current = Widgets.IndexOf(target[i]);
            if (current < 0)
                Widgets.Insert(i, target[i]);
            else if (current != i)
                Widgets.Move(current, i);
        }
    }

    /// <summary>
    /// One widget per pane: missing ones are empty widgets, extra ones are dropped.
    /// </summary>
    private void FitWidgets()
    {
        var count = Layout.Split.CellCount;
        while (Widgets.Count < count)
            Widgets.Add(new EmptyWidget());
        while (Widgets.Count > count)
            Widgets.RemoveAt(Widgets.Count - 1);
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        _name ??= string.Empty;
        _layout ??= new WorkspaceLayout(GridSplit.CreateUnsplit());
        _widgets ??= [];
        FitWidgets();
    }

    public override string ToString() => Name;
}
