namespace TelreRex.Client.Models.Sound;

/// <summary>
/// "No sound": chosen when a rule plays nothing.
/// </summary>
public sealed class NotSelectedSoundDescription : ISoundDescription
{
    public string SoundName => string.Empty;

    public SoundFile Sound => null!;

    public SoundCategory Category => SoundCategory.Custom;

    public IReadOnlyList<Type> EventTypes => [];
}
