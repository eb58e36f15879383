namespace TelreRex.Client.SDK;

public class RoomControl3DDetectorSettings(IReadOnlyList<Polygon> areas) : AreasDetectorSettingsBase(areas)
{
    public RoomControl3DDetectorSettings() : this([])
    {
    }
}
