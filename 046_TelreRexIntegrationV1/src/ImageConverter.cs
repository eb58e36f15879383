using TelreRex.Client.SDK;
using TelreRex.Messaging;
using TelreRex.Play;
using IPCamErrorArgs = TelreRex.Client.SDK.IPCamErrorArgs;
using IPCamErrorTimeoutArgs = TelreRex.Client.SDK.IPCamErrorTimeoutArgs;
using IPCamErrorIFrameTimeoutArgs = TelreRex.Client.SDK.IPCamErrorIFrameTimeoutArgs;
using IPCamErrorBufferOverflowArgs = TelreRex.Client.SDK.IPCamErrorBufferOverflowArgs;
using IPCamHtmlResponseErrorArgs = TelreRex.Client.SDK.IPCamHtmlResponseErrorArgs;

namespace TelreRex.IntegrationV1
{
    internal static class ImageConverter
    {
        /// <summary>
        /// The frame keeps a reference to the source buffer, so it must not be reused while the
        /// message is in use.
        /// </summary>
        public static AudioMessage ToAudioMessage(this TelreRexAudio audio, Marker serverMarker)
        {
            var message = new AudioMessage
            {
                Timestamp = audio.Timestamp,
                ChannelID = audio.ChannelID,
                Server = serverMarker,
                SubChannelID = audio.SubChannelID,
                KeyFrameIdx = audio.KeyFrameIdx,
                AudioCodecType = ToCodecType(audio.AudioCodecType),
                SampleRate = audio.SampleRate,
                SequenceID = audio.PlayerSequenceID,
                DataBytes = audio.Data.Array,
                Offset = audio.Data.Offset,
                Data = FrameDataFactory.FromBytes(audio.Data)
            };
            return message;
        }

        public static VideoMessage ToVideoMessage(this TelreRexImage telreRexImage, Marker serverMarker, object tag = null)
        {
            var message = new VideoMessage
            {
                Data = FrameDataFactory.FromBytes(telreRexImage.Data),
                Timestamp = telreRexImage.Timestamp,
                ChannelID = telreRexImage.ChannelID,
                Server = serverMarker,
                KeyFrameIdx = telreRexImage.KeyFrameIdx,
                IsInvertedColors = telreRexImage.IsInvertedColors,
                IsKeyFrame = telreRexImage.IsKeyFrame,
                IsSubstream = telreRexImage.IsSubstream,
                SequenceID = telreRexImage.PlayerSequenceID,
                ImageCodecType = GetCodecType(telreRexImage.ImageCodecType),
                HasAlarm = (int)telreRexImage.Alarm == (int)AlarmType.Motion, //-V3054 //-V3110
                Tag = tag
            };
            return message;
        }

        public static VideoAnalyticsMessage ToVideoAnalytycsMessage(this VideoAnalyticsPacket analyticsPacket, Marker serverMarker,
            Play.Decoding.ImageCodecType codecType, byte[]? extraData = null)
        {
            var message = new VideoAnalyticsMessage
            {
                Data = extraData != null
                    ? FrameDataFactory.FromBytes(extraData)
                    : FrameDataFactory.FromBytes(analyticsPacket.Data),
                Timestamp = analyticsPacket.Timestamp,
                ChannelID = analyticsPacket.ChannelID,
                Server = serverMarker,
                KeyFrameIdx = analyticsPacket.KeyFrameIdx,
                DeltaFrameIndex = analyticsPacket.DeltaFrameIndex,
                IsKeyFrame = true,
                SequenceID = analyticsPacket.PlayerSequenceID,
                ImageCodecType = codecType
            };
            return message;
        }

        /// <summary>
        /// Maps server audio codecs to decoder codecs. Adpcm and Mp1 map to None, which callers
        /// should treat as unplayable. An unknown value throws instead of falling back.
        /// </summary>
        public static TelreRex.Play.Decoding.AudioCodecType ToCodecType(AudioCodecType codec)
        {
            switch (codec)
            {
                case AudioCodecType.None:
                    return Play.Decoding.AudioCodecType.None;
                case AudioCodecType.Ulaw:
                    return Play.Decoding.AudioCodecType.Pcm16bit8khz;
                case AudioCodecType.Adpcm:
                    return TelreRex.Play.Decoding.AudioCodecType.None;
                case AudioCodecType.AacRaw:
                    return Play.Decoding.AudioCodecType.AacRaw;
                case AudioCodecType.G721_24:
                    return Play.Decoding.AudioCodecType.G721_24;
                case AudioCodecType.G721_32:
                    return Play.Decoding.AudioCodecType.G721_32;
                case AudioCodecType.G723_24:
                    return Play.Decoding.AudioCodecType.G723_24;
                case AudioCodecType.G723_40:
                    return Play.Decoding.AudioCodecType.G723_40;
                case AudioCodecType.G728_16:
                    return Play.Decoding.AudioCodecType.G728_16;
                case AudioCodecType.G729:
                    return Play.Decoding.AudioCodecType.G729;
                case AudioCodecType.Mp1:
                    return Play.Decoding.AudioCodecType.None;
                case AudioCodecType.NvPcm:
                    return Play.Decoding.AudioCodecType.NvPcm;
                case AudioCodecType.NvPcmNew:
                    return Play.Decoding.AudioCodecType.NvPcmNew;
                case AudioCodecType.NvAdpcm:
                    // NvAdpcm maps to the big-endian NvPcmNew decoder, not an ADPCM one.
                    return Play.Decoding.AudioCodecType.NvPcmNewBigEndian;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(codec), codec, null);
            }
        }

        /// <summary>
        /// Any codec not listed here throws, so a new server codec stops frame conversion until it
        /// is added.
        /// </summary>
        private static Play.Decoding.ImageCodecType GetCodecType(TelreRex.Messaging.ImageCodecType codecType)
        {
            switch (codecType)
            {
                case TelreRex.Messaging.ImageCodecType.Jpeg:
                    return TelreRex.Play.Decoding.ImageCodecType.Jpeg;
                case TelreRex.Messaging.ImageCodecType.ZipMq1:
                    return TelreRex.Play.Decoding.ImageCodecType.ZipMq1;
                case TelreRex.Messaging.ImageCodecType.ZipMq2:
                    return TelreRex.Play.Decoding.ImageCodecType.ZipMq2;
                case TelreRex.Messaging.ImageCodecType.ZipMq3:
                    return TelreRex.Play.Decoding.ImageCodecType.ZipMq3;
                case TelreRex.Messaging.ImageCodecType.Jpeg2:
                    return TelreRex.Play.Decoding.ImageCodecType.Jpeg2;
                case TelreRex.Messaging.ImageCodecType.DefaultFormat:
                    return TelreRex.Play.Decoding.ImageCodecType.DefaultFormat;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(codecType), codecType, null);
            }
        }
        
        public static IPCamErrorArgs ToIPCamErrorArgs(this Messaging.IPCamErrorArgs args, Marker marker)
        {
            var stream = args.Source.Stream;
            // Specific subtypes are matched before the catch-all, which keeps only the error type
            // and loses the detail fields.
            return args switch
            {
                Messaging.IPCamErrorTimeoutArgs timeoutArgs => new IPCamErrorTimeoutArgs(marker, stream, timeoutArgs.TimeoutSec),
                Messaging.IPCamErrorIFrameTimeoutArgs iFrameTimeoutArgs => new IPCamErrorIFrameTimeoutArgs(marker, stream, iFrameTimeoutArgs.TimeoutSec),
                Messaging.IPCamErrorBufferOverflowArgs bufferOverflowArgs => new IPCamErrorBufferOverflowArgs(marker, stream, bufferOverflowArgs.FrameSize),
                Messaging.IPCamHtmlResponseErrorArgs htmlResponseErrorArgs => new IPCamHtmlResponseErrorArgs(marker, stream, args.ErrorType, htmlResponseErrorArgs.HtmlCode),
                Messaging.IPCamUnknownErrorArgs unknownErrorArgs => new IpCamUnknownErrorArgs(marker, stream, unknownErrorArgs.OriginalMessage),
                _ => new IPCamErrorArgs(marker, stream, args.ErrorType)
            };
        }
    }
}
