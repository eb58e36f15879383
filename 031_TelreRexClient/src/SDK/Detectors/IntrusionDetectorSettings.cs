namespace TelreRex.Client.SDK;

public class IntrusionDetectorSettings(IReadOnlyList<Polygon> areas) : AreasDetectorSettingsBase(areas)
{
    public IntrusionDetectorSettings() : this([])
    {
    }
}
