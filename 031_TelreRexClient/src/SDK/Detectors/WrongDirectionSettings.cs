namespace TelreRex.Client.SDK;

public class WrongDirectionSettings(IReadOnlyList<Polyline> lines) : LinesDetectorSettingsBase(lines)
{
    public WrongDirectionSettings() : this([])
    {
    }
}
