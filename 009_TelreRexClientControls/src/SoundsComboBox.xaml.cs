/*
 * Hosts a user control whose markup is loaded by InitializeComponent. It also picks item
 * templates: items inside the drop-down list get DropDownTemplate, and the closed box's selection
 * area gets SelectedTemplate. The choice depends on whether the container has a ComboBoxItem
 * ancestor in the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelreRex.Client.Controls;

public partial class SoundsComboBox : UserControl
{
    public SoundsComboBox()
    {
        InitializeComponent();
    }
}

internal class SoundsComboBoxItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate SelectedTemplate { get; set; } = null!;
    public DataTemplate DropDownTemplate { get; set; } = null!;

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Only content inside the open list sits under a ComboBoxItem; the closed selection box
        // has no such ancestor, so it gets SelectedTemplate.
        if (container.GetVisualParent<ComboBoxItem>() == null)
        {
            return SelectedTemplate;
        }
        return DropDownTemplate;
    }
}

internal static class DependencyObjectExtensions
{
    public static T? GetVisualParent<T>(this DependencyObject child)
        where T : Visual
    {
        // The walk ends at the first ancestor of type T, or at the root, whose parent is null, so
        // null is returned.
        while (child != null && child is not T)
        {
            child = VisualTreeHelper.GetParent(child);
        }

        return child as T;
    }
}
