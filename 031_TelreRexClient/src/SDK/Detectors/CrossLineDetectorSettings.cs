namespace TelreRex.Client.SDK;

public class CrossLineDetectorSettings(IReadOnlyList<Polyline> lines) : LinesDetectorSettingsBase(lines)
{
    public CrossLineDetectorSettings() : this([])
    {
    }
}
