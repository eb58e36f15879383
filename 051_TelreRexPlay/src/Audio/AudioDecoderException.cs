using System;

namespace TelreRex.Play.Audio;

/// <summary>
/// Ends an audio pipeline that cannot go on: its decoder failed, or there is no device to play on.
/// </summary>
public class AudioDecoderException : Exception
{
    public enum AudioError
    {
        None,
        DecoderError,
        NoDevice,
        // The client's sound manager (031) names them so.
        DecodeError = DecoderError,
        DeviceError = NoDevice,
    }

    public AudioDecoderException(AudioError error, Exception innerException)
        : base($"Audio error: {error}", innerException)
    {
        Error = error;
    }

    public AudioError Error { get; }
}
