using System.Collections.ObjectModel;
using TelreRex.Client.VirtualTree.ViewCollections;
using Xunit;

namespace TelreRex.Client.Tests;

/// <summary>
/// The channel tree wraps each folder in a HierarchyElementDecorator that follows the folder's
/// sub-elements and counts the selected nodes below it.
/// </summary>
public class ChannelTreeNodeTests
{
    [Fact]
    public void A_reset_of_the_sub_elements_drops_the_selection_of_the_old_nodes()
    {
        var folder = new Folder("root", new Folder("a"), new Folder("b"));
        var node = new HierarchyElementDecorator<Folder>(folder, null!, 0, f => f.SubElements);
        var oldChild = node[0];
        oldChild.IsSelected = true;
        Assert.Equal(1, node.SelectedCount);

        folder.SubElements.Clear();
        folder.SubElements.Add(new Folder("c"));
        oldChild.IsSelected = false;
        oldChild.IsSelected = true;

        Assert.Equal(0, node.SelectedCount);
        Assert.Equal(0, node.SelectedCountWithIn);
        Assert.False(node.IsSelectedWithIn);
    }

    [Fact]
    public void A_selected_node_added_or_removed_below_a_folder_counts_in_every_ancestor()
    {
        var folder = new Folder("root", new Folder("a", new Folder("b")));
        var node = new HierarchyElementDecorator<Folder>(folder, null!, 0, f => f.SubElements);
        var b = node[0][0];
        var added = new HierarchyElementDecorator<Folder>(new Folder("c"), b, 2, f => f.SubElements) { IsSelected = true };

        b.Add(added);
        Assert.Equal([1, 1, 1], [b.SelectedCountWithIn, node[0].SelectedCountWithIn, node.SelectedCountWithIn]);
        added.IsSelected = false;
        Assert.Equal([0, 0, 0], [b.SelectedCountWithIn, node[0].SelectedCountWithIn, node.SelectedCountWithIn]);

        added.IsSelected = true;
        folder.SubElements[0].SubElements.Remove(b.Value!);
        Assert.Equal([0, 0], [node[0].SelectedCountWithIn, node.SelectedCountWithIn]);
    }

    [Fact]
    public void A_node_of_a_null_item_compares_with_its_siblings()
    {
        var folder = new Folder("root", null!, new Folder("a"));
        var node = new HierarchyElementDecorator<Folder>(folder, null!, 0, f => f.SubElements);

        Assert.Equal(1, node.IndexOf(node[1]));
        Assert.False(node.Contains(new HierarchyElementDecorator<Folder>(new Folder("b"), node, 1, f => f.SubElements)));
    }

    public sealed class Folder(string name, params Folder[] subElements)
    {
        public string Name { get; } = name;
        public ObservableCollection<Folder> SubElements { get; } = new(subElements);
        public override string ToString() => Name;
    }
}
