namespace TelreRex.Client.SDK;

public class LoiteringDetectorSettings(IReadOnlyList<Polygon> areas) : AreasDetectorSettingsBase(areas)
{
    public LoiteringDetectorSettings() : this([])
    {
    }
}
