/*
 * Declares decoder error codes, AAC profile numbers and the audio codec settings struct, plus the
 * IAudioDecoder contract. Callers feed bytes through Decode, then read the latest output through
 * GetDecodedData.
 */
namespace TelreRex.Codec;

internal enum DecoderError
{
    NoErrors = 0,
    FindDecoder = 1,
    AllocContext = 2,
    CodecOpen = 3
}

public enum AACProfile
{
    FF_PROFILE_AAC_MAIN = 1,
    FF_PROFILE_AAC_LOW = 2,
    FF_PROFILE_AAC_SSR = 3,
    FF_PROFILE_AAC_LTP = 4
}

public struct AudioCodecParameters
{
    public AACProfile Profile;
    public int SampleRate;
    public int Channels;
    public CodecType CodecType;
}

public interface IAudioDecoder : IDisposable
{
    AudioCodecParameters Parameters { get; }

    bool Decode(byte[] buffer, int offset, int count);

    bool Decode(IntPtr ptr, int count);

    byte[] GetDecodedData();
}
