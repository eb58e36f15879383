/*
 * Wraps a native PNG encoder handle. The constructor creates it, Initialize opens it with size and
 * pixel format, the Push overloads feed a frame or raw bytes, and Pop reads an encoded AVPacket
 * back; releasing the handle deletes the native encoder.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec.Utils;

public sealed class PngEncoder : SafeHandleZeroOrMinusOneIsInvalid
{
    public int Width { get; private set; }

    public int Height { get; private set; }

    public PixelFormat Format { get; private set; }

    public PngEncoder() : base(true)
    {
        this.SetHandle(NativeMethods.CreatePngEncoder());
    }

    protected override bool ReleaseHandle()
    {
        NativeMethods.DeletePngEncoder(this.handle);
        return true;
    }

    public void Initialize(int width, int height, PixelFormat format)
    {
        var errcode = NativeMethods.OpenPngEncoder(this.handle, width, height, (int)format);
        ErrorCodesHelper.ThrowIfError(errcode);

        // These properties are set only after the error check returns, so a failed open keeps the
        // earlier values.
        this.Width = width;
        this.Height = height;
        this.Format = format;
    }

    /// <param name="frame">注意送入数据的 AVFrameHandle frame 内部原始数据(AVFrame)中 data[0]... 的指针一定不能为空；否则会 发生访问冲突(AccessViolation) 导致应用程序直接崩溃</param>
    public bool Push(AVFrameHandle frame)
    {
        return NativeMethods.PushPngEncoder(handle, frame) == 0;
    }

    /// <remarks>注意：由于编码服务经常在后台线程，而输入参数 data 是 byte[] 自动托管类型。
    /// 存在风险：在后台线程进行编码时 可能会发生 里面的指针已经无效 而导致访问冲突</remarks>
    public unsafe bool Push(byte[] data)
    {
        // The array stays pinned only while this block runs.
        fixed (byte* ptr = data)
        {
            // Success here is a result of zero, as in the other two overloads.
            return NativeMethods.PushPngEncoder(this.handle, (nint)ptr, data.Length) == 0;
        }
    }

    /// <remarks>注意：由于编码服务经常在后台线程，而由调用者自行承担内存管理的责任。</remarks>
    public bool Push(nint data, int size)
    {
        return NativeMethods.PushPngEncoder(handle, data, size) == 0;
    }

    public void Pop(out AVPacket packet)
    {
        nint ptr = 0;
        NativeMethods.PopPngEncoder(handle, ref ptr);

        // The packet is copied out of the native memory whose address PopPngEncoder wrote into
        // ptr.
        packet = Marshal.PtrToStructure<AVPacket>(ptr);
    }
}
