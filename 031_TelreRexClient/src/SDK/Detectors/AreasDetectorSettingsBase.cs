namespace TelreRex.Client.SDK;

/// <summary>
/// Settings of a detector that watches areas.
/// </summary>
public abstract class AreasDetectorSettingsBase(IReadOnlyList<Polygon> areas) : IDetectorSettings
{
    public IReadOnlyList<Polygon> Areas { get; } = areas ?? [];
}
