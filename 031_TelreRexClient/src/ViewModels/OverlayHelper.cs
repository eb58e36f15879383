/*
 * Turns a detector's settings into overlay shapes to draw: wrong-direction lines become arrows,
 * area settings become polygons and line settings become polylines. Settings of any other type
 * yield nothing.
 */
using System.Collections.Generic;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

public static class OverlayHelper
{
    /// <summary>
    /// The result is produced lazily, so the settings are read only while the caller iterates. When
    /// a settings object matches more than one case, the first matching case wins.
    /// </summary>
    public static IEnumerable<IDrawable> GetDetectorSettingsDrawables(IDetectorSettings settings)
    {
        switch (settings)
        {
            case WrongDirectionSettings wrongDirectionSettings:
                foreach (var polyLines in wrongDirectionSettings.Lines)
                    yield return new ArrowDrawable(polyLines);
                break;

            case AreasDetectorSettingsBase areaSettings:
                foreach (var polygon in areaSettings.Areas)
                    yield return new PolygonDrawable(polygon);
                break;

            case LinesDetectorSettingsBase lineSettings:
                foreach (var polyLines in lineSettings.Lines)
                    yield return new PolyLineDrawable(polyLines);
                break;
        }
    }
}
