/*
 * Carries one audio frame with its sub-channel, decoder codec type, sample rate and timestamp,
 * built from a transport audio packet by CreateFrom. DataBytes keeps the packet's whole backing
 * array and Offset its start, while Data is a frame view over just the packet's slice.
 * GetAACMessageSize reads a length header at a given position in DataBytes, copies the payload
 * that follows it and replaces Data with that payload.
 */
using TelreRex.Play;
using TelreRex.Play.Video;
using System;
using System.IO;
using DecodingAudioCodecType = TelreRex.Play.Decoding.AudioCodecType;

namespace TelreRex.Configurator.SDK.Models.Channels
{
	public sealed class AudioMessage : IAudioMessage
	{
		public int SubChannelID { get; set; }

		public DecodingAudioCodecType AudioCodecType { get; set; }

		public int SampleRate { get; set; }

        public byte[] DataBytes { get; set; }


		public int Offset { get; set; }

		public void SetDataFromBytes(byte[] bytes, int offset = 0)
		{
            // Data covers every byte from offset to the end of the array, so a nonzero offset
            // drops only the leading bytes.
            Data = FrameDataFactory.FromBytes(bytes, offset, bytes.Length - offset);
        }

		/// <summary>
		/// s indexes DataBytes from the array start, not from Offset, and must leave room for the
		/// 4-byte header; the size is byte s+2 times 32 plus byte s+3 divided by 8 (integer
		/// division), e.g. 0x01 and 0x40 give 32 + 8 = 40.
		/// </summary>
		public int GetAACMessageSize(int s)
		{
			if (DataBytes == null)
				throw new InvalidOperationException("Audio data is not set.");
			if (s < 0 || s > DataBytes.Length - 4)
				throw new ArgumentOutOfRangeException(nameof(s), s, null);
			int msgSize = DataBytes[s + 2] * 32 + DataBytes[s + 3] / 8;
			if (msgSize > DataBytes.Length - (s + 4))
				throw new InvalidDataException("AAC frame size exceeds the available audio data.");
			// Data then refers to a fresh buffer of exactly msgSize bytes rather than to the
			// packet array.
			byte[] buff = new byte[msgSize];
			Array.Copy(DataBytes, s + 4, buff, 0, msgSize);
			SetDataFromBytes(buff, 0);
			return msgSize;
		}

		public DateTime Timestamp { get; set; }

		public IFrameData Data { get; set; }

		public static AudioMessage CreateFrom(TelreRexAudio audio)
		{
			// DataBytes and Data both come from audio.Data: the first takes the whole array, the
			// second only Count bytes starting at Offset.
			return new AudioMessage
				   {
					   Timestamp = audio.Timestamp,
					   SubChannelID = audio.SubChannelID,
					   AudioCodecType = ToCodecType(audio.AudioCodecType),
					   SampleRate = audio.SampleRate,
					   DataBytes = audio.Data.Array,
					   Offset = audio.Data.Offset,
					   Data = FrameDataFactory.FromBytes(audio.Data.Array, audio.Data.Offset, audio.Data.Count)
				   };
		}
		/// <summary>
		/// Maps the transport codec enum to the decoder enum by name; codecs the decoder lacks map to
		/// Unknown. Any value not listed throws.
		/// </summary>
		private static DecodingAudioCodecType ToCodecType(TelreRex.AudioCodecType codec)
		{
			switch (codec)
			{
				case TelreRex.AudioCodecType.Generic:
				case TelreRex.AudioCodecType.Hikvision:
				case TelreRex.AudioCodecType.G722:
					return DecodingAudioCodecType.Unknown;
				case TelreRex.AudioCodecType.GSM:
					return DecodingAudioCodecType.GSM;
				case TelreRex.AudioCodecType.PCM:
					return DecodingAudioCodecType.PCM;
				case TelreRex.AudioCodecType.G711ULaw:
					return DecodingAudioCodecType.G711U;
				case TelreRex.AudioCodecType.G711ALaw:
					return DecodingAudioCodecType.G711A;
				case TelreRex.AudioCodecType.G726_16kbps:
					return DecodingAudioCodecType.G726_16k;
				case TelreRex.AudioCodecType.G726_24kbps:
					return DecodingAudioCodecType.G726_24k;
				case TelreRex.AudioCodecType.G726_32kbps:
					return DecodingAudioCodecType.G726_32k;
				case TelreRex.AudioCodecType.G726_40kbps:
					return DecodingAudioCodecType.G726_40k;
				case TelreRex.AudioCodecType.G729:
					return DecodingAudioCodecType.G729;
				case TelreRex.AudioCodecType.AAC:
					return DecodingAudioCodecType.AAC;
				case TelreRex.AudioCodecType.MPA:
					return DecodingAudioCodecType.MPA;
				default:
					throw new ArgumentOutOfRangeException(nameof(codec), codec, null);
			}
		}

    }
}
