using System.IO;

namespace TelreRex.Client.Models.Sound;

/// <summary>
/// The alert sound files: the client's own, in the Sounds folder beside the program, and those the
/// user added, copied into the Sounds folder of the client's application data. A sound is found by
/// name, the user's first.
/// </summary>
public class SoundManager
{
    private static readonly string[] Extensions = [".mp3", ".wav"];
    private readonly object _syncRoot = new();
    private List<SoundFile> _customSounds;

    public SoundManager(AppInformation appInformation)
    {
        if (appInformation == null)
            throw new ArgumentNullException(nameof(appInformation));

        DefaultDirectory = Path.Combine(AppContext.BaseDirectory, "Sounds");
        CustomDirectory = Path.Combine(appInformation.AppDataDirectory, "Sounds");
        DefaultSounds = ReadSounds(DefaultDirectory);
        _customSounds = ReadSounds(CustomDirectory).ToList();
    }

    public string DefaultDirectory { get; }

    public string CustomDirectory { get; }

    public IReadOnlyList<SoundFile> DefaultSounds { get; }

    public IReadOnlyList<SoundFile> CustomSounds
    {
        get
        {
            lock (_syncRoot)
            {
                return _customSounds.ToArray();
            }
        }
    }

    /// <summary>
    /// The sound with this name; null when there is none.
    /// </summary>
    public SoundFile? FindSound(string name)
    {
        if (string.IsNullOrEmpty(name))
            return null;

        return CustomSounds.FirstOrDefault(sound => sound.Name == name)
               ?? DefaultSounds.FirstOrDefault(sound => sound.Name == name);
    }

    /// <summary>
    /// Copies the file among the user's sounds (replacing one of the same name) and returns it.
    /// </summary>
    public SoundFile AddCustomSound(string filePath)
    {
        if (!Extensions.Contains(Path.GetExtension(filePath).ToLowerInvariant()))
            throw new NotSupportedException($"{Path.GetFileName(filePath)}: only mp3 and wav files play.");

        Directory.CreateDirectory(CustomDirectory);
        var target = Path.Combine(CustomDirectory, Path.GetFileName(filePath));
        if (!string.Equals(Path.GetFullPath(filePath), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
            File.Copy(filePath, target, true);

        var sound = new SoundFile(target);
        lock (_syncRoot)
        {
            _customSounds = _customSounds.Where(s => s.Name != sound.Name).Append(sound).ToList();
        }

        return sound;
    }

    /// <summary>
    /// Deletes the user's sound with this name; the client's own sounds stay.
    /// </summary>
    public void RemoveCustomSound(string name)
    {
        SoundFile? sound;
        lock (_syncRoot)
        {
            sound = _customSounds.FirstOrDefault(s => s.Name == name);
            if (sound == null)
                return;
            _customSounds.Remove(sound);
        }

        File.Delete(sound.FilePath);
    }

    private static IReadOnlyList<SoundFile> ReadSounds(string directory)
    {
        if (!Directory.Exists(directory))
            return [];

        return Directory.GetFiles(directory)
            .Where(path => Extensions.Contains(Path.GetExtension(path).ToLowerInvariant()))
            .Select(path => new SoundFile(path))
            .ToArray();
    }
}
