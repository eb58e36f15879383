/*
 * Decodes RTSP video frames received through RtspClientSharp into images, using the decoder held
 * by the TelreRexDecoder base. For each frame, the codec is chosen from the frame's runtime type
 * and InitializeDecoder is called with it. FramePrepareSelector then turns the frame into one byte
 * segment, which is passed to DecodeChunk. The decoded picture is grabbed either as a RasterImage
 * or through a caller-supplied frame factory. Parameter sets of H.264 and H.265 I-frames can also
 * be pushed on their own as extra data.
 */
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core;
using TelreRex.Codec;
using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;
using System;
using static System.Buffer;

namespace TelreRex.Analytics.Sources.Rtsp
{
    public class RtspDecoder : TelreRex.TelreRexDecoder
    {
        /// <summary>
        /// The processor source is passed unchanged to the base decoder; it defaults to
        /// ConvertDownsampledGraySource.
        /// </summary>
        public RtspDecoder(ProcessorSource processor = ProcessorSource.ConvertDownsampledGraySource) : base(processor)
        {
        }

        /// <summary>
        /// Sends the whole array from offset 0, so callers must pass an array that holds exactly
        /// the extra data.
        /// </summary>
        private bool PushExtraData(byte[] chunk)
        {
            return _decoder.PushExtraData(chunk, 0, chunk.Length);
        }

        /// <summary>
        /// Декодирует полученный видеофрейм
        /// </summary>
        /// <param name="videoFrame">Видеофрейм для декодирования</param>
        /// <returns>Декодированное монохромное изображение</returns>
        public RasterImage Decode(RawVideoFrame videoFrame)
        {
            // Null is returned whenever DecodeChunk reports false, so callers must handle frames
            // that yield no picture.
            if (!DecodeInternal(videoFrame))
                return null;

            return GrabSource();
        }

        private bool DecodeInternal(RawVideoFrame compressedImage)
        {
            // Unsupported frame types throw ArgumentOutOfRangeException here, before
            // InitializeDecoder or any preparator runs.
            var codecId = DetectCodecId(compressedImage);

            // Called on every frame with that frame's codec, ahead of DecodeChunk.
            InitializeDecoder(codecId);

            var chunk = FramePrepareSelector.Make(compressedImage);
            return DecodeChunk(chunk);
        }

        public DecodedFrame DecodeAndGrabSource(
            CreateFrameDelegate<DecodedFrame> createFrame,
            RawVideoFrame videoFrame)
        {
            // Uses the same decode path as Decode, but the result is built by
            // StreamDecoderEx.GrabSource with createFrame; because _decoder goes through an 'as'
            // cast, a decoder that is not a StreamDecoder arrives there as null.
            return !DecodeInternal(videoFrame) 
                ? null 
                : StreamDecoderEx.GrabSource(
                    _decoder as StreamDecoder, 
                    createFrame);
        }

        private static CodecType DetectCodecId(RawVideoFrame videoFrame)
        {
            return videoFrame switch
            {
                RawJpegFrame => CodecType.AV_CODEC_ID_MJPEG,
                RawH264Frame => CodecType.AV_CODEC_ID_H264,
                RawH265Frame => CodecType.AV_CODEC_ID_H265,
                _ => throw new ArgumentOutOfRangeException(nameof(videoFrame))
            };
        }

        /// <summary>
        /// Only H.264 and H.265 I-frames have parameter data to push; every other frame returns
        /// true and leaves the decoder untouched.
        /// </summary>
        public bool PushExtraData(RawVideoFrame rawVideoFrame) =>
            rawVideoFrame switch
            {
                RawH264IFrame rawH264I => PushIFrameData(rawH264I.SpsPpsSegment),
                RawH265IFrame rawH265I => PushIFrameData(rawH265I.ParametersBytesSegment),
                _ => true
            };

        private bool PushIFrameData(ArraySegment<byte> spsPpsSegment)
        {
            // A segment with no backing array yields false, and nothing is pushed.
            if (spsPpsSegment.Array == null) return false;
            // The bytes are copied into an array of exactly Count bytes because the private
            // overload always sends from offset 0 to the array's end. For example, Offset 100 and
            // Count 30 copy Array[100..130) into a 30-byte array.
            var extraData = new byte[spsPpsSegment.Count];
            BlockCopy(spsPpsSegment.Array, spsPpsSegment.Offset, extraData, 0,
                spsPpsSegment.Count);
            return PushExtraData(extraData);
        }
    }

    /// <summary>
    /// Picks the preparator for a frame from its runtime type. The preparators have no fields, so
    /// one static instance of each serves every call.
    /// </summary>
    internal static class FramePrepareSelector
    {
        private static readonly VideoFramePreparator JpegPreparator = new JpegFramePreparator();
        private static readonly VideoFramePreparator H264Preparator = new H264FramePreparator();
        private static readonly VideoFramePreparator H265Preparator = new H265FramePreparator();

        internal static ArraySegment<byte> Make(RawFrame frame)
        {
            // Types other than JPEG, H.264 and H.265 throw NotImplementedException; on the
            // DecodeInternal path such frames already throw earlier, in DetectCodecId.
            return frame switch
            {
                RawJpegFrame jpeg => JpegPreparator.Prepare(jpeg),
                RawH264Frame h264 => H264Preparator.Prepare(h264),
                RawH265Frame h265 => H265Preparator.Prepare(h265),
                _ => throw new NotImplementedException()
            };
        }
    }
}
