/*
 * Adapts SmartAudioDecoder to the playback audio decoder interface. It reconfigures the decoder as
 * single-channel whenever a message's codec type or sample rate differs from the current settings,
 * then decodes the payload.
 */
using TelreRex.Client.SDK;
using TelreRex.Codec;
using TelreRex.Codec.Decoder;
using TelreRex.Play.Audio;
using TelreRex.Play.Libav;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models;

public class SmartAudioDecoderAdapter :
	TelreRex.Play.Audio.IAudioDecoder
{
	public bool Decode(IAudioMessage message, out byte[] samples)
	{
		if (_decoder.IsChangedParameters(message.AudioCodecType.GetCodecType(), message.SampleRate))
		{
			var codecParameters = new AudioCodecParameters
			{
				Channels = 1,
				CodecType = message.AudioCodecType.GetCodecType(),
				SampleRate = message.SampleRate,
			};

			_decoder.SetCodec(codecParameters);
		}

		// On failure, samples is null and false is returned.
		if (!_decoder.Decode(message.Data))
		{
			samples = null;

			return false;
		}

		samples = _decoder.GetDecodedData();

		return true;
	}

	private readonly SmartAudioDecoder _decoder = new SmartAudioDecoder();
}
