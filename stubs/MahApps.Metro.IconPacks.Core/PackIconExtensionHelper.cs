// Stand-in for MahApps.Metro.IconPacks (not served here): builds the element a markup extension gives.
namespace MahApps.Metro.IconPacks;

public static class PackIconExtensionHelper
{
    /// <summary>
    /// A new icon element of the pack <typeparamref name="TPack"/> showing <paramref name="kind"/>.
    /// </summary>
    public static TPack GetPackIcon<TPack, TKind>(BasePackIconExtension packIconExtension, TKind kind)
        where TPack : PackIconControlBase<TKind>, new()
    {
        return new TPack { Kind = kind };
    }
}
