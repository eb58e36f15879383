using System.IO;
using NAudio.Wave;

namespace TelreRex.Client.Models.Sound;

/// <summary>
/// A sound file (mp3 or wav) of the alert sounds; Name is the file name without the extension.
/// Two SoundFiles of one path are equal.
/// </summary>
public sealed class SoundFile : IEquatable<SoundFile>
{
    private readonly Lazy<TimeSpan> _duration;

    public SoundFile(string filePath)
    {
        FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        Name = Path.GetFileNameWithoutExtension(filePath);
        _duration = new Lazy<TimeSpan>(ReadDuration);
    }

    public string Name { get; }

    public string FilePath { get; }

    /// <summary>
    /// How long the sound plays; zero when the file cannot be read.
    /// </summary>
    public TimeSpan Duration => _duration.Value;

    public bool IsMp3() => HasExtension(".mp3");

    public bool IsWav() => HasExtension(".wav");

    public Stream CreateStream() => File.OpenRead(FilePath);

    public bool Equals(SoundFile? other) => other is not null && string.Equals(FilePath, other.FilePath, StringComparison.OrdinalIgnoreCase);

    public override bool Equals(object? obj) => Equals(obj as SoundFile);

    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(FilePath);

    public override string ToString() => Name;

    private bool HasExtension(string extension) => string.Equals(Path.GetExtension(FilePath), extension, StringComparison.OrdinalIgnoreCase);

    private TimeSpan ReadDuration()
    {
        try
        {
            using WaveStream reader = IsMp3() ? new Mp3FileReader(FilePath) : new WaveFileReader(FilePath);
            return reader.TotalTime;
        }
        catch (Exception)
        {
            return TimeSpan.Zero;
        }
    }
}
