// Stand-in for MahApps.Metro.IconPacks (not served here): the base of an icon pack's markup extension.
using System.Windows.Markup;

namespace MahApps.Metro.IconPacks;

/// <summary>
/// A markup extension that gives an icon element; <see cref="PackIconExtensionHelper"/> builds it.
/// </summary>
public abstract class BasePackIconExtension : MarkupExtension
{
}
