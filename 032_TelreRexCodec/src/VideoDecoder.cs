/*
 * Two decoder contracts. IStreamDecoder takes byte ranges plus separate extra data and reports a
 * size. IVideoDecoder takes byte-array lists or a pointer and fills an AVFrameHandle.
 */
namespace TelreRex.Codec;

public interface IStreamDecoder : IDisposable
{
    CodecType CodecType { get; }

    bool Decode(byte[] buffer, int offset, int count);

    bool PushExtraData(byte[] buffer, int offset, int count);

    ImageSize GetSize();
}

public interface IVideoDecoder : IDisposable
{
    CodecType CodecType { get; }

    bool Decode(IReadOnlyList<byte[]> data);

    bool Decode(IntPtr ptr, int count);

    bool GetData(AVFrameHandle frame);
}
