namespace TelreRex.Client.SDK;

public class DeviceControlDetectorSettings(IReadOnlyList<Polygon> areas) : AreasDetectorSettingsBase(areas)
{
    public DeviceControlDetectorSettings() : this([])
    {
    }
}
