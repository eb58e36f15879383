/*
 * Declares a callback type receiving an audio message plus its decoded samples.
 */
using TelreRex.Play.Video;

namespace TelreRex.Play.Audio;

public delegate void AudioDecodedDelegate(IAudioMessage packet, byte[] samples);
