namespace TelreRex.Client.Models.Sound;

/// <summary>
/// The group of a sound in the sounds list: the client's own sounds (default, each for its event
/// types) or the sounds the user added.
/// </summary>
public sealed class SoundCategory
{
    private SoundCategory(string name, bool isDefault)
    {
        Name = name;
        IsDefault = isDefault;
    }

    public static SoundCategory Default { get; } = new(Localization.Global.Language.DefaultSound, true);

    public static SoundCategory Custom { get; } = new(Localization.Global.Language.CustomSounds, false);

    public string Name { get; }

    public bool IsDefault { get; }

    public override string ToString() => Name;
}
