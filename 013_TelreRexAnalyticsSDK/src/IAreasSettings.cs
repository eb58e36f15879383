/*
 * Contract for settings that hold a list of polygon areas.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK;

public interface IAreasSettings
{
    IReadOnlyList<Polygon> Areas { get; set; }
}
