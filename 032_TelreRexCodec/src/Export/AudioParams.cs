/*
 * Immutable pair telling an export whether to include audio and at which sample rate.
 */
namespace TelreRex.Codec.Export;

public class AudioParams
{
    public bool DoExportAudio { get; }

    public int AudioSampleRate { get; }

    public AudioParams(bool doExportAudio, int audioSampleRate)
    {
        DoExportAudio = doExportAudio;
        AudioSampleRate = audioSampleRate;
    }
}
