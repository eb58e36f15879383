namespace TelreRex.Client.SDK;

public class RoomControlDetectorSettings(IReadOnlyList<Polygon> areas) : AreasDetectorSettingsBase(areas)
{
    public RoomControlDetectorSettings() : this([])
    {
    }
}
