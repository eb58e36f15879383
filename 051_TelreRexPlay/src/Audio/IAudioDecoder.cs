/*
 * Decodes an audio message into raw sample bytes, returning whether it succeeded.
 */
using TelreRex.Play.Video;

namespace TelreRex.Play.Audio;

public interface IAudioDecoder
{
    bool Decode(IAudioMessage message, out byte[] samples);
}
