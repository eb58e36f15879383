// Stand-in for MahApps.Metro.IconPacks (not served here): an icon element of one icon pack.
using System.Windows;

namespace MahApps.Metro.IconPacks;

/// <summary>
/// An icon chosen by <see cref="Kind"/> from a pack whose path data <see cref="GetPathData"/> gives.
/// </summary>
public abstract class PackIconControlBase<TKind> : PackIconControlBase
{
    public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
        nameof(Kind), typeof(TKind), typeof(PackIconControlBase<TKind>),
        new PropertyMetadata(default(TKind), (d, e) => ((PackIconControlBase<TKind>)d).UpdateData()));

    public TKind Kind
    {
        get => (TKind)GetValue(KindProperty);
        set => SetValue(KindProperty, value);
    }

    /// <summary>
    /// The path data of an icon, or null when the pack has none for it.
    /// </summary>
    protected abstract string GetPathData(TKind kind);

    protected void UpdateData() => Data = GetPathData(Kind);
}
