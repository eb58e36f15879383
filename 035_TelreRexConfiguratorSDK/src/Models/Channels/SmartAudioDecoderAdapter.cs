/*
 * Adapts a SmartAudioDecoder to the playback decoder interface, reconfiguring it for mono at the
 * message's codec and sample rate whenever these change and returning the decoded samples.
 */
using TelreRex.Codec;
using TelreRex.Codec.Decoder;
using TelreRex.Play.Audio;
using TelreRex.Play.Libav;
using TelreRex.Play.Video;

namespace TelreRex.Configurator.SDK.Models.Channels
{
	public class SmartAudioDecoderAdapter : TelreRex.Play.Audio.IAudioDecoder
	{
		private readonly SmartAudioDecoder _decoder = new();

		public bool Decode(IAudioMessage message, out byte[] samples)
		{
			if (_decoder.IsChangedParameters(CodecTypeHelper.GetCodecType(message.AudioCodecType), message.SampleRate))
			{
				var codecParameters = new AudioCodecParameters
				                      {
					                      Channels = 1,
					                      CodecType = CodecTypeHelper.GetCodecType(message.AudioCodecType),
					                      SampleRate = message.SampleRate
				                      };

				_decoder.SetCodec(codecParameters);
			}

			// On failure samples is null and false is returned; the codec setup is kept for the
			// next message.
			if (!_decoder.Decode(message.Data))
			{
				samples = null;
				return false;
			}

			samples = _decoder.GetDecodedData();
			return true;
		}
	}
}
