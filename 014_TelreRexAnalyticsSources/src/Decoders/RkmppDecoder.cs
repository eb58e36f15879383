/*
 * Decodes compressed video packets with FFmpeg into RasterImage objects that wait in a queue for
 * the caller. Decode sends one packet, then drains the frames the codec has ready. Frames in RKMPP
 * hardware format are transferred to a software frame and copied into a new RasterImage whose type
 * comes from Convert. GrabSource and GetSize read from the front of the queue, and Dispose frees
 * the FFmpeg objects and any images still queued.
 */
using TelreRex.Analytics.Core;
using TelreRex.Codec;
using FFmpeg.AutoGen;
using static FFmpeg.AutoGen.ffmpeg;
using TelreRex.Analytics.Sources.Decoders;

namespace TelreRex.Analytics.Sources.Decoders;


public partial class RkmppDecoder : IStreamDecoder
{
    private unsafe AVFrame* _hwDecodedFrame;
    private unsafe AVFrame* _swDecodedFrame;
    private unsafe AVPacket* _inputPacket;
    private unsafe AVCodecContext* _codecContext;
    private unsafe AVBufferRef* _deviceRef = null;
    /// <summary>
    /// Decoded images wait here until GrabSource takes them.
    /// </summary>
    private Queue<RasterImage> _queue;


    public CodecType CodecType { get; }


    public unsafe RkmppDecoder(CodecType codecType)
    {
        // Loads FFmpeg, once per process, before this object makes any FFmpeg call.
        FFmpegLoader.SafeThreadLoad();
        CodecType = codecType;
        _queue = new Queue<RasterImage>();
        Initialize(CodecType);
    }

    public unsafe void Dispose()
    {
        // The free functions take each field's address so they can null the field after freeing.
        fixed (AVFrame** frame = &_hwDecodedFrame)
        {
            av_frame_free(frame);
        }

        fixed (AVFrame** frame = &_swDecodedFrame)
        {
            av_frame_free(frame);
        }

        fixed (AVPacket** frame = &_inputPacket)
        {
            av_packet_free(frame);
        }

        fixed (AVCodecContext** frame = &_codecContext)
        {
            avcodec_free_context(frame);
        }
        fixed (AVBufferRef** frame = &_deviceRef)
        {
            av_buffer_unref(frame);
        }
        while (_queue.Count > 0)
        {
            var image=_queue.Dequeue();
            image.Dispose();
        }

    }

    public unsafe bool Decode(byte[] buffer, int offset, int count)
    {

        int ret;
        // Offset must index an element of buffer. The array is pinned only while the packet is
        // sent, and the packet points straight at it.
        fixed (byte* arrayStart = &buffer[offset])
        {
            _inputPacket->data = arrayStart;
            _inputPacket->size = count;
            // After a rejected packet nothing is drained; the result only says whether earlier
            // images are still queued.
            if (avcodec_send_packet(_codecContext, _inputPacket) != 0)
                return (_queue.Count > 0);
        }


        // Receives frames until avcodec_receive_frame returns non-zero, e.g. EAGAIN when the codec
        // needs more input.
        do
        {
            ret = avcodec_receive_frame(_codecContext, _hwDecodedFrame);
            if (ret != 0)
                break;
            if (ret == 0)
            {
                // Only RKMPP hardware frames are handled, and the body runs at most once because
                // it ends with break.
                while (_hwDecodedFrame->format == (int)AVPixelFormat.AV_PIX_FMT_RKMPP)
                {
                    // Copies the hardware frame into system memory; the hardware frame is released
                    // whether or not the copy succeeds.
                    ret = av_hwframe_transfer_data(_swDecodedFrame, _hwDecodedFrame, 0);
                    av_frame_unref(_hwDecodedFrame);
                    if (ret != 0)

                        break;


                    // A pixel format outside Convert's four throws FFmpegException.
                    var image = RasterImage.Create(_swDecodedFrame->width, _swDecodedFrame->height, Convert((AVPixelFormat)_swDecodedFrame->format));


                    byte_ptrArray4 dstData = new();
                    int_array4 dstLines = new();

                    dstData[0] = (byte*)image.Plane0.ToPointer();
                    dstData[1] = (byte*)image.Plane1.ToPointer();
                    dstData[2] = (byte*)image.Plane2.ToPointer();

                    byte_ptrArray4 srcData = new();

                    int_array4 srcLines = new();

                    srcData.UpdateFrom(_swDecodedFrame->data);
                    srcLines.UpdateFrom(_swDecodedFrame->linesize);


                    // Destination strides are the unpadded line sizes for the format and width,
                    // e.g. 1920 for both planes of 1920-wide NV12. The source keeps FFmpeg's own
                    // strides.
                    av_image_fill_linesizes(ref dstLines, (AVPixelFormat)_swDecodedFrame->format, _swDecodedFrame->width);


                    av_image_copy(ref dstData, ref dstLines, ref srcData, ref srcLines, (AVPixelFormat)_swDecodedFrame->format, _swDecodedFrame->width, _swDecodedFrame->height);
                    _queue.Enqueue(image);
                    break;
                }

            }

        } while (ret != AVERROR(EAGAIN));

        // True whenever at least one image is queued, including images from earlier calls.
        return (_queue.Count > 0);
    }

    private RasterType Convert(AVPixelFormat format)
    {
        return format switch
        {
            AVPixelFormat.AV_PIX_FMT_YUV420P => RasterType.YUV420P,
            AVPixelFormat.AV_PIX_FMT_BGR24 => RasterType.BGR24,
            AVPixelFormat.AV_PIX_FMT_NV12 => RasterType.NV12,
            AVPixelFormat.AV_PIX_FMT_NV21 => RasterType.NV21,
            _ => throw new FFmpegException("Uknow format")
        };
    }

    /// <summary>
    /// Returns the oldest image, or null when the queue is empty. The caller then owns the image,
    /// since Dispose only releases images still queued.
    /// </summary>
    public RasterImage GrabSource()
    {
        if (_queue.TryDequeue(out var image))
        {
            return image;
        }
        return null;
    }

    /// <summary>
    /// Size of the image GrabSource would return next, or a default size when the queue is empty.
    /// </summary>
    public ImageSize GetSize()
    {
        if (_queue.Count > 0)
        {
            var item = _queue.Peek();
            return new ImageSize(item.Width, item.Height);
        }
        return default;
    }

    public bool PushExtraData(byte[] buffer, int offset, int count)
    {
        throw new NotSupportedException();
    }
}
