/*
 * Builds an audio message from a packet body. The media header supplies channel, key frame index,
 * timestamp and the speed/offset field, and the bytes after the first 12 become the audio data.
 * Codec, sub-channel and sample rate come from GetAudioType, which decodes the header's payload
 * byte only for RTSP audio. GetPayloadTypeFromAudioType packs a codec back into that payload byte
 * form.
 */
using System;
using TelreRex.Utils;

namespace TelreRex
{
    /// <summary>
    /// Turns an audio packet into a TelreRexAudioPacket, working out codec, sub-channel and sample
    /// rate from the packet type and the media header.
    /// </summary>
    internal class AudioPacketProcessor : IPacketProcessor
    {
        public TelreRexMessage Process(PacketType packetType, byte[] body)
        {
            var reader = new BytesReader(body);
            var header = reader.Read<MediaHeader>();
            // A body shorter than 12 bytes gives a negative count, and the ArraySegment
            // constructor throws.
            var data = new ArraySegment<byte>(body, 12, body.Length - 12);

            AudioCodecType audioType;
            byte subChannel;
            int sampleRate;
            GetAudioType(packetType, header.AudioPayload, header.Detector, out audioType,
                out subChannel, out sampleRate);

            return new TelreRexAudioPacket
            {
                Data = data,
                KeyFrameIdx = header.KeyFrameIndex,
                ChannelID = header.SourceNumber,
                SubChannelID = subChannel,
                SampleRate = sampleRate,
                FpsOrArchiveOffset = header.EncodingSpeedInRtOrKeyFrameOffsetInPlayer,
                Timestamp = header.Timestamp,
                AudioCodecType = audioType
            };
        }

        private static void GetAudioType(PacketType packetType, byte payloadType, byte detector,
            out AudioCodecType codecType, out byte subChannel, out int sampleRate)
        {
            subChannel = 0;
            // Sample rate is detector × 8000, with 0 treated as 1, so detector 2 gives 16000.
            sampleRate = (detector == 0) ? 8000 : (detector * 8000);

            switch (packetType)
            {
                case PacketType.GsmAudioFrame:
                    codecType = AudioCodecType.GSM;
                    break;
                case PacketType.DahuaAudioFrame:
                    codecType = AudioCodecType.PCM;
                    break;
                case PacketType.HikvisionAudioFrame:
                    codecType = AudioCodecType.Hikvision;
                    break;
                case PacketType.RtspAudioFrame:
                    // Only this case can set a non-zero sub-channel; every other packet type keeps
                    // 0.
                    GetAudioTypeFromPayloadType(payloadType, out codecType, out subChannel);
                    // AAC with detector 5 would otherwise get 5 × 8000 = 40000; it is set to 44100
                    // instead.
                    if (codecType == AudioCodecType.AAC && detector == 5)
                    {
                        sampleRate = 44100;
                    }
                    break;
                default:
                    codecType = AudioCodecType.Generic;
                    break;
            }
        }

        private static void GetAudioTypeFromPayloadType(byte payloadType, out AudioCodecType codecType,
            out byte subChannel)
        {
            AudioCodecType GetCodecType(int actualPayloadType)
            {
                switch (actualPayloadType)
                {
                    case 0: return AudioCodecType.G711ULaw;
                    case 2: return AudioCodecType.G726_32kbps;
                    case 3: return AudioCodecType.GSM;
                    case 8: return AudioCodecType.G711ALaw;
                    case 9: return AudioCodecType.G722;
                    case 10: return AudioCodecType.PCM;
                    case 11: return AudioCodecType.PCM;
                    case 14: return AudioCodecType.MPA;
                    case 18: return AudioCodecType.G729;
                    case 35: return AudioCodecType.G726_24kbps;
                    case 36: return AudioCodecType.G726_40kbps;
                    case 37: return AudioCodecType.G726_16kbps;
                    default:
                        // After the minus one, low bits of up to 127 reach at most 126, so only
                        // 96–126 map to AAC.
                        if (actualPayloadType >= 96 && actualPayloadType <= 127) return AudioCodecType.AAC;
                        return AudioCodecType.Generic;
                }
            }

            // The top bit selects sub-channel 1, and the low seven bits minus one pick the codec.
            // Example: 0x89 gives sub-channel 1 and 9 − 1 = 8, so G711ALaw. Low bits of 0 mean
            // Generic, which also keeps the lookup from being asked for −1.
            subChannel = (payloadType & 128) == 0 ? (byte)0 : (byte)1;
            payloadType = (byte)(payloadType & 127);
            codecType = payloadType == 0 ? AudioCodecType.Generic : GetCodecType(payloadType - 1);
        }

        internal static byte GetPayloadTypeFromAudioType(AudioCodecType audioCodecType, int subChannel = 0)
        {
            byte GetPayload()
            {
                if (audioCodecType == AudioCodecType.Generic) return 0;
                switch (audioCodecType)
                {
                    case AudioCodecType.G711ULaw: return 1;
                    case AudioCodecType.G711ALaw: return 9;
                    case AudioCodecType.GSM: return 4;
                    case AudioCodecType.G726_32kbps: return 3;
                    case AudioCodecType.G726_24kbps: return 36;
                    case AudioCodecType.G726_40kbps: return 37;
                    case AudioCodecType.G726_16kbps: return 38;
                    case AudioCodecType.G722: return 10;
                    case AudioCodecType.G729: return 19;
                    default: return 0;
                }
            }

            // Each value is the decode table's number plus one, so these codecs round-trip through
            // GetAudioTypeFromPayloadType. PCM, MPA, AAC, Hikvision and any others fall to 0,
            // which decodes as Generic. Only subChannel 1 sets the top bit.
            var payloadtype = GetPayload();
            if (subChannel == 1) payloadtype = (byte)(payloadtype | 128);
            return payloadtype;
        }
    }
}
