/*
 * Two IAudioDecoder implementations. PcmDecoder copies input bytes, swaps each adjacent byte pair
 * and keeps only the output of the latest call. SmartAudioDecoder holds one inner decoder chosen
 * by codec type. SetCodec must run before any Decode or GetDecodedData, since those forward to
 * that inner decoder.
 */
namespace TelreRex.Codec.Decoder;

public class PcmDecoder : IAudioDecoder, IDisposable
{
    public AudioCodecParameters Parameters { get; }

    private byte[] _result = Array.Empty<byte>();

    public bool Decode(byte[] buffer, int offset, int count)
    {
        var data = new byte[count];
        Buffer.BlockCopy(buffer, offset, data, 0, count);

        // swap bytes pairs 
        for (var i = 1; i < data.Length; i += 2)
        {
            var t = data[i - 1];
            data[i - 1] = data[i];
            data[i] = t;
        }

        // An odd count leaves the last byte in place, so 01 02 03 becomes 02 01 03; each call
        // replaces the previous result.
        _result = data;

        return true;
    }

    public bool Decode(IntPtr ptr, int count)
    {
        var data = new byte[count];
        // Copies native memory into a managed array, which the byte[] overload then copies again
        // before swapping.
        System.Runtime.InteropServices.Marshal.Copy(ptr, data, 0, count);
        return Decode(data, 0, data.Length);
    }

    public byte[] GetDecodedData()
        => _result;

    public void Dispose()
    {
    }
}

public class SmartAudioDecoder : IAudioDecoder, IDisposable
{
    private IAudioDecoder? _decoder;

    public AudioCodecParameters Parameters { get; private set; }

    public bool IsChangedParameters(CodecType codecType, int sampleRate)
    {
        // True when nothing is built yet or when the codec type or sample rate differ; channels
        // and profile are not compared.
        return _decoder == null
               || _decoder?.Parameters.CodecType != codecType
               || _decoder?.Parameters.SampleRate != sampleRate;
    }

    private void InitializeDecoder(AudioCodecParameters parameters)
    {
        Parameters = parameters;

        if (parameters.CodecType == CodecType.AAC)
        {
            // AudioCodecParameters is a struct, so this profile change reaches only the decoder
            // built below; Parameters keeps the caller's profile.
            parameters.Profile = AACProfile.FF_PROFILE_AAC_LOW;
        }

        if (_decoder != null)
        {
            // The old decoder is disposed before its replacement is created, so only one inner
            // decoder is alive at a time.
            _decoder.Dispose();
            _decoder = null;
        }

        if (_decoder == null)
        {
            if (parameters.CodecType == CodecType.PCM)
            {
                _decoder = new PcmDecoder();
            }
            else
            {
                _decoder = new AudioDecoder(parameters);
            }
        }
    }

    public void SetCodec(AudioCodecParameters parameters)
    {
        InitializeDecoder(parameters);
    }

    public bool Decode(ArraySegment<byte> data)
    {
        return _decoder!.Decode(data.Array!, data.Offset, data.Count);
    }

    public bool Decode(byte[] buffer, int offset, int count)
    {
        return _decoder!.Decode(buffer, offset, count);
    }

    public bool Decode(IntPtr ptr, int count)
    {
        return _decoder!.Decode(ptr, count);
    }

    public byte[] GetDecodedData()
    {
        return _decoder!.GetDecodedData();
    }

    public void Dispose()
    {
        _decoder?.Dispose();
    }
}
