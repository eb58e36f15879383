// Stand-in for MahApps.Metro (not served here): the store of a window's placement.
namespace MahApps.Metro.Controls;

public interface IWindowPlacementSettings
{
    /// <summary>
    /// Reads the stored placement again.
    /// </summary>
    void Reload();
}
