/*
 * Adapts SmartAudioDecoder to IAudioDecoder. The codec is reconfigured only when the decoder
 * reports that the message's codec type or sample rate has changed.
 */
using TelreRex.Codec.Decoder;
using TelreRex.Play;
using TelreRex.Play.Audio;
using TelreRex.Play.Libav;
using TelreRex.Play.Video;

namespace ConfigGUI.Model.Video;

public class SmartAudioDecoderAdapter : IAudioDecoder
{
    private readonly SmartAudioDecoder _decoder = new();

    public bool Decode( IAudioMessage message, out byte[] samples )
    {
        if ( _decoder.IsChangedParameters( CodecTypeHelper.GetCodecType( message.AudioCodecType ),
                message.SampleRate ) )
        {
            // Decoding is always set up for one channel.
            var p = new TelreRex.Codec.AudioCodecParameters
            {
                Channels = 1,
                CodecType = CodecTypeHelper.GetCodecType( message.AudioCodecType ),
                SampleRate = message.SampleRate
            };

            _decoder.SetCodec( p );
        }

        // A failed decode yields null samples and returns false.
        if ( !_decoder.Decode( message.Data ) )
        {
            samples = null;
            return false;
        }

        samples = _decoder.GetDecodedData();
        return true;
    }
}
