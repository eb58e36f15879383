/*
 * A ListView that lays its items out with a VirtualizingWrapPanel whose Orientation follows this
 * control's own Orientation property. It keeps a one-page virtualization cache and gives each item
 * container a margin and padding of 4.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TelreRex.UICommon.Panels;

public class GridView : ListView
{
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation",
        typeof(Orientation), typeof(GridView), new FrameworkPropertyMetadata(Orientation.Vertical));

    public Orientation Orientation
    {
        get => (Orientation)GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    public GridView()
    {
        var fef = new FrameworkElementFactory(typeof(VirtualizingWrapPanel));
        var itemsPanelTemplate = new ItemsPanelTemplate(fef);

        // The one-way binding is set on the factory, so every panel the template creates follows
        // later changes to Orientation.
        fef.SetBinding(VirtualizingWrapPanel.OrientationProperty,
            new Binding
            {
                Source = this,
                Path = new PropertyPath("Orientation"),
                Mode = BindingMode.OneWay
            });

        ItemsPanel = itemsPanelTemplate;

        VirtualizingPanel.SetCacheLengthUnit(this, VirtualizationCacheLengthUnit.Page);
        VirtualizingPanel.SetCacheLength(this, new VirtualizationCacheLength(1.0));

        var style = new Style();
        style.Setters.Add(new Setter { Property = MarginProperty, Value = new Thickness(4) });
        style.Setters.Add(new Setter { Property = PaddingProperty, Value = new Thickness(4) });

        // Assigning ItemContainerStyle elsewhere replaces this style and drops the spacing.
        ItemContainerStyle = style;
    }
}
