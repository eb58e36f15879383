/*
 * Selects which of three area relations applies: inside, intersecting, or outside the area.
 */
namespace TelreRex.Analytics.Core;

public enum AreaMode
{
    Inside,
    Intersect,
    Outside
}
