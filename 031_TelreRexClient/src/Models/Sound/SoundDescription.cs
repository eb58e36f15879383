namespace TelreRex.Client.Models.Sound;

/// <summary>
/// A sound of the sounds list: its name, file, group and the event types it is meant for.
/// </summary>
public class SoundDescription(string soundName, SoundFile sound, SoundCategory category, IReadOnlyList<Type> eventTypes)
    : ISoundDescription
{
    public string SoundName { get; } = soundName;

    public SoundFile Sound { get; } = sound;

    public SoundCategory Category { get; } = category;

    /// <summary>
    /// The group's name, which the list groups and sorts by.
    /// </summary>
    public string CategoryName => Category.Name;

    public IReadOnlyList<Type> EventTypes { get; } = eventTypes ?? [];

    public override string ToString() => SoundName;
}
