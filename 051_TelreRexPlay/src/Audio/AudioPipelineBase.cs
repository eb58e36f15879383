using System;
using System.Threading.Tasks;

namespace TelreRex.Play.Audio;

/// <summary>
/// Plays the audio of one provider until it is disposed.
/// </summary>
public abstract class AudioPipelineBase : IDisposable
{
    /// <summary>
    /// When true, arriving audio is dropped instead of played.
    /// </summary>
    public bool SkipAudio { get; set; }

    /// <summary>
    /// Decodes and plays each packet the provider raises, handing it with its samples to
    /// audioDecoded; ends when the pipeline is disposed, or throws AudioDecoderException.
    /// </summary>
    public abstract Task ExecuteSoundHandleAsync(AudioDecodedDelegate audioDecoded);

    public abstract void Dispose();
}
