// Stand-in for MahApps.Metro.IconPacks (not served here): the element that draws an icon's path.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MahApps.Metro.IconPacks;

/// <summary>
/// Draws <see cref="Data"/>, an SVG-style path, filled with Foreground and scaled to the element.
/// </summary>
public abstract class PackIconControlBase : Control
{
    public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
        nameof(Data), typeof(string), typeof(PackIconControlBase), new PropertyMetadata(null));

    protected PackIconControlBase()
    {
        var path = new FrameworkElementFactory(typeof(Path));
        path.SetBinding(Path.DataProperty, new Binding(nameof(Data)) { RelativeSource = RelativeSource.TemplatedParent });
        path.SetBinding(Shape.FillProperty, new Binding(nameof(Foreground)) { RelativeSource = RelativeSource.TemplatedParent });
        var viewbox = new FrameworkElementFactory(typeof(Viewbox));
        viewbox.AppendChild(path);
        Template = new ControlTemplate(GetType()) { VisualTree = viewbox };
    }

    public string Data
    {
        get => (string)GetValue(DataProperty);
        protected set => SetValue(DataProperty, value);
    }
}
