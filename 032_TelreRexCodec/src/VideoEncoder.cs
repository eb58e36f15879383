/*
 * Encoder error codes, with zero meaning none, plus factory delegates. One kind of factory builds
 * frames from a pixel format defaulting to YUV420P; the other builds them from a linesize array.
 */
namespace TelreRex.Codec;

internal enum EncoderError
{
    NoErrors = 0,
    FindEncoder = 1,
    AllocContext = 2,
    CodecOpen = 3,
    ImageAlloc = 4,
    GuessFormat = 5,
    NewStream = 6
}

public delegate DecodedFrame CreateDecodedFrameDelegate(int width, int height,
    PixelFormat format = PixelFormat.YUV420P);

public delegate TFrame CreateFrameStrideDelegate<out TFrame>(int width, int height, int[] linesize);

public delegate TFrame CreateFrameDelegate<out TFrame>(int width, int height,
    PixelFormat format = PixelFormat.YUV420P);
