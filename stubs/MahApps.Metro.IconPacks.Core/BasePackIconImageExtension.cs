// Stand-in for MahApps.Metro.IconPacks (not served here): the base of a markup extension that gives an icon as an image.
using System.Windows.Markup;
using System.Windows.Media;

namespace MahApps.Metro.IconPacks;

[MarkupExtensionReturnType(typeof(ImageSource))]
public abstract class BasePackIconImageExtension : MarkupExtension
{
    /// <summary>
    /// The brush the icon is filled with; null leaves the choice to the subclass.
    /// </summary>
    public Brush Brush { get; set; }

    /// <summary>
    /// The path data of an icon, or null when the pack has none for it.
    /// </summary>
    protected abstract string GetPathData(object iconKind);

    /// <summary>
    /// The icon drawn as a frozen image, or null when it has no path data.
    /// </summary>
    protected ImageSource CreateImageSource(object iconKind, Brush foregroundBrush)
    {
        var data = GetPathData(iconKind);
        if (string.IsNullOrEmpty(data))
            return null;

        var image = new DrawingImage(new GeometryDrawing(foregroundBrush, null, Geometry.Parse(data)));
        image.Freeze();
        return image;
    }
}
