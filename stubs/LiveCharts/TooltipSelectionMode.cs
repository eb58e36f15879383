// Stand-in for LiveCharts (not served here): which points a tooltip shows.
namespace LiveCharts;

public enum TooltipSelectionMode
{
    /// <summary>
    /// The point under the mouse.
    /// </summary>
    OnlySender,

    /// <summary>
    /// Every series' point at the X of the point under the mouse.
    /// </summary>
    SharedXValues,
}
