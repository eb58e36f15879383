namespace TelreRex.Client.SDK;

public class ZoneControlDetectorSettings(IReadOnlyList<Polygon> areas) : AreasDetectorSettingsBase(areas)
{
    public ZoneControlDetectorSettings() : this([])
    {
    }
}
