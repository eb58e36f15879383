namespace TelreRex.Client.SDK;

/// <summary>
/// Settings of a detector that watches lines.
/// </summary>
public abstract class LinesDetectorSettingsBase(IReadOnlyList<Polyline> lines) : IDetectorSettings
{
    public IReadOnlyList<Polyline> Lines { get; } = lines ?? [];
}
