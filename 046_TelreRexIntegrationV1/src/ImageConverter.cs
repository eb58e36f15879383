/*
 * Converts TelreRex server media packets and camera errors into the client SDK's message and
 * argument types, stamping each result with the Marker of the server it came from. The audio,
 * video and analytics converters copy frame metadata field by field and wrap the payload through
 * FrameDataFactory. Codec values pass through two switch-based maps that throw for anything they
 * do not list. The error converter keeps the payload specific to each error subtype and carries
 * the error kind across by name.
 */
using TelreRex.Client.SDK;
using TelreRex.Messaging;
using TelreRex.Play;

namespace TelreRex.IntegrationV1
{
    // Inside the namespace, so that they come before 022's types of the same names in TelreRex.
    using IPCamErrorArgs = TelreRex.Client.SDK.IPCamErrorArgs;
    using IPCamErrorTimeoutArgs = TelreRex.Client.SDK.IPCamErrorTimeoutArgs;
    using IPCamErrorIFrameTimeoutArgs = TelreRex.Client.SDK.IPCamErrorIFrameTimeoutArgs;
    using IPCamErrorBufferOverflowArgs = TelreRex.Client.SDK.IPCamErrorBufferOverflowArgs;
    using IPCamHtmlResponseErrorArgs = TelreRex.Client.SDK.IPCamHtmlResponseErrorArgs;

    internal static class ImageConverter
    {
        /// <summary>
        /// Builds an AudioMessage whose SequenceID comes from the packet's PlayerSequenceID. The
        /// codec is mapped by ToCodecType, so an unlisted codec makes this throw, while Generic,
        /// Hikvision and G722 still produce a message marked Unknown.
        /// </summary>
        public static AudioMessage ToAudioMessage(this TelreRexAudio audio, Marker serverMarker)
        {
            // Besides the wrapped Data, the backing array and start offset of audio.Data are
            // copied into DataBytes and Offset, so the message carries the raw segment position as
            // well.
            return new AudioMessage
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
        }

        /// <summary>
        /// Builds a VideoMessage for one frame; the optional tag is stored unchanged in Tag, and
        /// SequenceID comes from PlayerSequenceID.
        /// </summary>
        public static VideoMessage ToVideoMessage(this TelreRexImage telreRexImage, Marker serverMarker, object tag = null)
        {
            // The codec goes through GetCodecType, which throws for unlisted values. HasAlarm
            // compares Alarm and AlarmType.Alarm as integers, so it is true only when their
            // numeric values match.
            return new VideoMessage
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
                HasAlarm = (int)telreRexImage.Alarm == (int)AlarmType.Alarm, //-V3054 //-V3110
                Tag = tag
            };
        }

        /// <summary>
        /// Builds a VideoAnalyticsMessage whose codec is supplied by the caller rather than read
        /// from the packet.
        /// </summary>
        public static VideoAnalyticsMessage ToVideoAnalytycsMessage(this VideoAnalyticsPacket analyticsPacket, Marker serverMarker,
            Play.Decoding.ImageCodecType codecType, byte[]? extraData = null)
        {
            // When extraData is given, it replaces the packet's own Data as the payload.
            // IsKeyFrame is set to true for every analytics message, regardless of the packet.
            return new VideoAnalyticsMessage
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
        }

        /// <summary>
        /// Maps server audio codecs to decoder codecs. Generic, Hikvision and G722 map to Unknown,
        /// which callers should treat as unplayable. An unknown value throws instead of falling back.
        /// </summary>
        public static TelreRex.Play.Decoding.AudioCodecType ToCodecType(this AudioCodecType codec)
        {
            // Each listed server codec maps to one decoder codec, mostly by matching name; for
            // example, G711ULaw becomes G711U and G726_24kbps becomes G726_24k.
            switch (codec)
            {
                case AudioCodecType.Generic:
                case AudioCodecType.Hikvision:
                case AudioCodecType.G722:
                    return Play.Decoding.AudioCodecType.Unknown;
                case AudioCodecType.GSM:
                    return Play.Decoding.AudioCodecType.GSM;
                case AudioCodecType.PCM:
                    return Play.Decoding.AudioCodecType.PCM;
                case AudioCodecType.G711ULaw:
                    return Play.Decoding.AudioCodecType.G711U;
                case AudioCodecType.G711ALaw:
                    return Play.Decoding.AudioCodecType.G711A;
                case AudioCodecType.G726_16kbps:
                    return Play.Decoding.AudioCodecType.G726_16k;
                case AudioCodecType.G726_24kbps:
                    return Play.Decoding.AudioCodecType.G726_24k;
                case AudioCodecType.G726_32kbps:
                    return Play.Decoding.AudioCodecType.G726_32k;
                case AudioCodecType.G726_40kbps:
                    return Play.Decoding.AudioCodecType.G726_40k;
                case AudioCodecType.G729:
                    return Play.Decoding.AudioCodecType.G729;
                case AudioCodecType.AAC:
                    return Play.Decoding.AudioCodecType.AAC;
                case AudioCodecType.MPA:
                    return Play.Decoding.AudioCodecType.MPA;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(codec), codec, null);
            }
        }

        /// <summary>
        /// Maps a server image codec to the decoder's codec: Mjpeg becomes Jpeg and the other five
        /// keep their names. Any other value throws ArgumentOutOfRangeException, which also stops
        /// ToVideoMessage.
        /// </summary>
        private static Play.Decoding.ImageCodecType GetCodecType(TelreRex.ImageCodecType codecType)
        {
            switch (codecType)
            {
                case TelreRex.ImageCodecType.TelreRexPicture:
                    return TelreRex.Play.Decoding.ImageCodecType.TelreRexPicture;
                case TelreRex.ImageCodecType.Mjpeg:
                    return TelreRex.Play.Decoding.ImageCodecType.Jpeg;
                case TelreRex.ImageCodecType.Hikvision:
                    return TelreRex.Play.Decoding.ImageCodecType.Hikvision;
                case TelreRex.ImageCodecType.Mpeg4:
                    return TelreRex.Play.Decoding.ImageCodecType.Mpeg4;
                case TelreRex.ImageCodecType.H264:
                    return TelreRex.Play.Decoding.ImageCodecType.H264;
                case TelreRex.ImageCodecType.H265:
                    return TelreRex.Play.Decoding.ImageCodecType.H265;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(codecType), codecType, null);
            }
        }
        
        /// <summary>
        /// Rebuilds a server camera error as the client's error args for the given marker, reusing
        /// the source's Stream.
        /// </summary>
        public static IPCamErrorArgs ToIPCamErrorArgs(this TelreRex.IPCamErrorArgs args, Marker marker)
        {
            var stream = args.Source.Stream;
            // The server's error kinds and the client's share their names, not their numbers.
            var errorType = Enum.TryParse(args.ErrorType.ToString(), out Client.SDK.IPCamError type) ? type : Client.SDK.IPCamError.Unknown;
            // Patterns are tried in order against the runtime type. Only the HTML-response case
            // and the fallback carry errorType; the timeout, I-frame timeout, buffer overflow and
            // unknown cases pass their own payload instead (timeout seconds, frame size or
            // original message).
            return args switch
            {
                TelreRex.IPCamErrorTimeoutArgs timeoutArgs => new IPCamErrorTimeoutArgs(marker, stream, timeoutArgs.TimeoutSec),
                TelreRex.IPCamErrorIFrameTimeoutArgs iFrameTimeoutArgs => new IPCamErrorIFrameTimeoutArgs(marker, stream, iFrameTimeoutArgs.TimeoutSec),
                TelreRex.IPCamErrorBufferOverflowArgs bufferOverflowArgs => new IPCamErrorBufferOverflowArgs(marker, stream, bufferOverflowArgs.FrameSize),
                TelreRex.IPCamHtmlResponseErrorArgs htmlResponseErrorArgs => new IPCamHtmlResponseErrorArgs(marker, stream, errorType, htmlResponseErrorArgs.HtmlCode),
                TelreRex.IPCamUnknownErrorArgs unknownErrorArgs => new IpCamUnknownErrorArgs(marker, stream, unknownErrorArgs.OriginalMessage),
                _ => new IPCamErrorArgs(marker, stream, errorType)
            };
        }
    }
}
