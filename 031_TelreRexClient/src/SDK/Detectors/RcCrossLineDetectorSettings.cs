namespace TelreRex.Client.SDK;

public class RcCrossLineDetectorSettings(IReadOnlyList<Polyline> lines) : LinesDetectorSettingsBase(lines)
{
    public RcCrossLineDetectorSettings() : this([])
    {
    }
}
