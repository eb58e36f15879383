namespace TelreRex.Client.SDK;

public class RcIntrusionDetectorSettings(IReadOnlyList<Polygon> areas) : AreasDetectorSettingsBase(areas)
{
    public RcIntrusionDetectorSettings() : this([])
    {
    }
}
