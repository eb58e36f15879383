/*
 * Wraps a DecoderContextHandle for raw audio or video packets with no container. Either
 * constructor creates and opens the context, so a constructed instance is ready to decode, or
 * Initialize throws. Decode pins the buffer for the native push and pairs it with one pop. Push
 * and Pop let the caller drive the two steps separately and see the raw pop code.
 */
using System;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
    /// <summary>
    /// Any audio or video decoder
    /// Usable for network streaming and GUI media players
    /// No containing format have got available, no demuxing is need
    /// </summary>
    public class StreamDecoder : IStreamDecoder
    {
        internal readonly DecoderContextHandle Context;
        public CodecType CodecType { get; }

        public HWAccelType HWAccelType { get; }

        public StreamDecoder(CodecType codecType, IntPtr parameters, HWAccelType hWAccel = HWAccelType.None)
        {
            CodecType = codecType;
            HWAccelType = hWAccel;
            // Initialize throws on a failed native open, so the constructor fails with it.
            Context = new DecoderContextHandle(codecType, hWAccel);
            Context.Initialize(parameters);
        }

        public StreamDecoder(int avCodecId, IntPtr parameters, HWAccelType hWAccel = HWAccelType.None)
        {
            // The codec type is taken from the native id lookup, not from the caller.
            Context = new DecoderContextHandle(avCodecId, hWAccel);
            CodecType = Context.CodecType;
            Context.Initialize(parameters);
        }

        public bool Decode(byte[] buffer, int offset, int count)
        {
            unsafe
            {
                // Pinning lasts only for Push. An offset outside the array throws
                // IndexOutOfRangeException before any native call.
                fixed (byte* pointer = &buffer[offset])
                {
                    if (Context.Push(new IntPtr(pointer), count) == false) return false;
                }
            }
            // Pop runs after unpinning, and the call is true only when both push and pop return
            // zero.
            if (Context.Pop() == false) return false;
            return true;
        }
        public bool Push(byte[] buffer, int offset, int count)
        {
            unsafe
            {
                fixed (byte* pointer = &buffer[offset])
                {
                    return Context.Push(new IntPtr(pointer), count);
                }
            }
        }
        /// <summary>
        /// The raw code is returned: 0 for a frame, or EAgain or EndOfFile when draining stops.
        /// </summary>
        public int Pop()
        {
            return Context.PopPacket();
        }

        public bool Decode(ReadOnlySpan<byte> buffer, int offset, int count)
        {
            unsafe
            {
                fixed (byte* pointer = &buffer[offset])
                {
                    if (Context.Push(new IntPtr(pointer), count) == false) return false;
                }
            }
            if (Context.Pop() == false) return false;
            return true;
        }

        public bool PushExtraData(byte[] buffer, int offset, int count)
        {
            unsafe
            {
                fixed (byte* pointer = &buffer[offset])
                {
                    // The bytes go through the native extra-data entry instead of the packet path,
                    // and the call is true when it returns zero.
                    return Context.PushExtraData(new IntPtr(pointer), count);
                }
            }
        }

        public ImageSize GetSize()
        {
            // Width and height are read from the decoder's current native frame.
            return Context.GetDimensions();
        }

        public bool Decode(ref AVPacket packet)
        {
            return Context.Decode(ref packet);
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }
}
