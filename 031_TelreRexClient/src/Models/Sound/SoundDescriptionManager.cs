using System.Collections.ObjectModel;

namespace TelreRex.Client.Models.Sound;

/// <summary>
/// The sounds list of the notification rules: each of the client's own sounds with the event types
/// it is for (SoundDescriptionHelper's names), and the sounds the user added.
/// </summary>
public class SoundDescriptionManager : ISoundDescriptionManager
{
    private readonly ObservableCollection<SoundDescription> _soundDescriptions;

    public SoundDescriptionManager(SoundManager soundManager)
    {
        SoundManager = soundManager ?? throw new ArgumentNullException(nameof(soundManager));

        var defaults = SoundManager.DefaultSounds
            .Select(sound => new SoundDescription(sound.Name, sound, SoundCategory.Default,
                SoundDescriptionHelper.GetEventTypes(sound.Name)));
        var customs = SoundManager.CustomSounds.Select(CreateCustom);
        _soundDescriptions = new ObservableCollection<SoundDescription>(defaults.Concat(customs));
        SoundDescriptions = new ReadOnlyObservableCollection<SoundDescription>(_soundDescriptions);
    }

    private SoundManager SoundManager { get; }

    public ReadOnlyObservableCollection<SoundDescription> SoundDescriptions { get; }

    /// <summary>
    /// The sound of this name; "no sound" when there is none.
    /// </summary>
    public ISoundDescription FindSoundDescription(string name)
    {
        return _soundDescriptions.FirstOrDefault(d => d.SoundName == name && !d.Category.IsDefault)
               ?? _soundDescriptions.FirstOrDefault(d => d.SoundName == name)
               ?? SoundDescriptionHelper.NotSelectedSoundDescription;
    }

    public SoundDescription LoadSoundDescription(string filePath)
    {
        var sound = SoundManager.AddCustomSound(filePath);
        var existing = _soundDescriptions.FirstOrDefault(d => !d.Category.IsDefault && d.SoundName == sound.Name);
        if (existing != null)
            _soundDescriptions.Remove(existing);

        var description = CreateCustom(sound);
        _soundDescriptions.Add(description);
        return description;
    }

    public void RemoveSoundDescription(string name)
    {
        var description = _soundDescriptions.FirstOrDefault(d => !d.Category.IsDefault && d.SoundName == name);
        if (description == null)
            return;

        _soundDescriptions.Remove(description);
        SoundManager.RemoveCustomSound(name);
    }

    public void Dispose()
    {
    }

    private static SoundDescription CreateCustom(SoundFile sound)
        => new(sound.Name, sound, SoundCategory.Custom, []);
}
