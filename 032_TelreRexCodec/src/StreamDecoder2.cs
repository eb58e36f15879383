/*
 * Feeds encoded packets to a decoder handle built and initialized for one codec type, and lets
 * callers pull decoded frames into a frame handle they supply. A single byte array is pinned and
 * pushed in place. Several arrays are first joined in a reusable unmanaged buffer that grows in 16
 * KB steps and belongs to the instance until disposal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

#nullable enable

namespace TelreRex.Codec;

/// <summary>
/// 基于 ffmpeg 的视频流解码器
/// </summary>
public class StreamDecoder2 : IVideoDecoder
{
    private readonly VideoDecoderHandle  _context;
    private          IntPtr              _buffer      = IntPtr.Zero;
    private          int                 _bufferSize  = 0;

    /// <summary>
    /// 编码类型
    /// </summary>
    public CodecType CodecType { get; }

    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="codecType">编码类型</param>
    public StreamDecoder2(CodecType codecType, IntPtr parameters)
    {
        CodecType = codecType;

        // The handle is initialized right after it is created, so every push reaches a configured
        // decoder.
        _context = new VideoDecoderHandle(codecType);
        _context.Initialize(parameters);
    }

    /// <summary>
    /// 解码数据
    /// </summary>
    public unsafe bool Decode(IReadOnlyList<byte[]> data)
    {
        if (data.Count == 0)
            return false;

        // The packets are joined, in list order, into one contiguous block and sent with a single
        // push.
        if (data.Count > 1)
        {
            var totalSize = GetBatchSize(data);
            EnsureBuffer(totalSize);
            CopyBatchData(data);
            return _context.Push(_buffer, totalSize);
        }
        else
        {
            var packet = data[0];

            // Pinning stops the array from moving while native code reads it. The pointer is valid
            // only inside this block, which is why the push happens here.
            fixed (byte* pbyte = packet)
            {
                return _context.Push((IntPtr)pbyte, packet.Length);
            }
        }
    }

    public bool Decode(IntPtr ptr, int count)
    {
        return _context.Push(ptr, count);
    }

    /// <summary>
    /// 获取解码后的数据
    /// </summary>
    public bool GetData(AVFrameHandle frame)
    {
        return _context.Pop(frame);
    }

    private void EnsureBuffer(int totalSize)
    {
        // The buffer only grows, and smaller batches reuse it.
        if (totalSize > _bufferSize)
        {
            int newSize = RoundUp(totalSize, 16 * 1024); // Buffer 16KB for alignment
            _buffer = _buffer != IntPtr.Zero 
                    ? Marshal.ReAllocHGlobal(_buffer, new IntPtr(newSize)) 
                    : Marshal.AllocHGlobal(newSize);
            _bufferSize = newSize;
        }
    }

    /// <summary>
    /// This rounds up to a multiple of a power of two. For example, 20000 with 16384 gives
    /// (20000+16383) &amp; ~16383 = 32768.
    /// </summary>
    private static int RoundUp(int valueForRound, int multiply)
        => (valueForRound + multiply - 1) & (~(multiply - 1));

    private void CopyBatchData(IReadOnlyList<byte[]> data)
    {
        int offset = 0;
        foreach (var packet in data)
        {
            // Each packet is placed right after the previous one, so the offset ends at the total
            // from GetBatchSize.
            Marshal.Copy(packet, 0, _buffer + offset, packet.Length);
            offset += packet.Length;
        }
    }

    private static int GetBatchSize(IReadOnlyList<byte[]> data)
    {
        int totalSize = 0;
        foreach (var packet in data)
        {
            totalSize += packet.Length;
        }
        return totalSize;
    }

    #region IDispose

    /// <summary>
    /// 释放由这个类拥有的一些资源
    /// </summary>
    private void ReleaseUnmanagedResources()
    {
        Marshal.FreeHGlobal(_buffer);
        _buffer = IntPtr.Zero;
        _bufferSize = 0;
    }

    /// <summary>
    /// 释放由这个类拥有的资源
    /// </summary>
    /// <param name="disposing"></param>
    private void Dispose(bool disposing)
    {
        // The unmanaged buffer is freed on both paths. The managed handle is disposed only on the
        // explicit Dispose path, not from the finalizer.
        ReleaseUnmanagedResources();
        if (disposing)
        {
            _context.Dispose();
        }
    }

    /// <summary>
    /// 释放类全部资源
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~StreamDecoder2()
    {
        Dispose(false);
    }
    #endregion
}
