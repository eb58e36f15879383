namespace TelreRex.Client.SDK;

public class ActivityDetectorSettings(IReadOnlyList<Polygon> areas) : AreasDetectorSettingsBase(areas)
{
    public ActivityDetectorSettings() : this([])
    {
    }
}
