/*
 * Muxes encoded packets into an in-memory stream through a native muxer context held as a
 * SafeHandle. The order is: construct, Initialize with the codec, Push each packet, then
 * CloseMuxer. CloseMuxer finalizes the stream and copies the written bytes out. Every native error
 * becomes a MuxingException.
 */
using Microsoft.Win32.SafeHandles;
using TelreRex.Codec.Interop;
using System;

namespace TelreRex.Codec.Muxing
{
    public class MuxerContext : SafeHandleZeroOrMinusOneIsInvalid
    {
        int OutputDataLength
        {
            get
            {
                return NativeMethods.MuxerGetBufferSize(handle);
            }
        }

        int OutputPosition
        {
            get
            {
                return NativeMethods.MuxerGetCurrentPosition(handle);
            }
        }

        IntPtr OutputDataPointer
        {
            get
            {
                return NativeMethods.MuxerGetBufferPointer(handle);
            }
        }

        public MuxerType MuxerType { get; }

        public MuxerContext(MuxerType muxerType) : base(true)
        {
            MuxerType = muxerType;
            SetHandle(NativeMethods.CreateMuxerContext());
        }

        /// <summary>
        /// Must run before Push; it opens the muxer with the type given to the constructor.
        /// </summary>
        public void Initialize(CodecType codecType)
        {
            OpenMuxer(codecType);
        }

        private void OpenMuxer(CodecType codecType)
        {
            var error = NativeMethods.OpenMuxer(handle, MuxerType, codecType);
            if(error != MuxerError.Success)
            {
                throw new MuxingException(error);
            }
        }

        public void Push(IntPtr data, int dataLength, TimeSpan timestamp, bool isKeyFrame)
        {
            // TimeSpan ticks are 100 ns units, so one second is passed as 10000000.
            var error = NativeMethods.MuxerPush(handle, data, dataLength, timestamp.Ticks, isKeyFrame);
            if(error != MuxerError.Success)
            {
                throw new MuxingException(error);
            }
        }

        /// <summary>
        /// Finalizing first lets the trailer be written before the buffer is copied.
        /// </summary>
        public byte[] CloseMuxer()
        {
            FinalizeMuxer();
            return this.GrabData();
        }

        private byte[] GrabData()
        {
            // Copies up to the current write position, so a 65536-byte buffer with position 18800
            // yields 18800 bytes.
            return MemoryCopy.ToManaged(OutputDataPointer, OutputPosition);
        }

        private void FinalizeMuxer()
        { 
            var error = NativeMethods.MuxerFinalize(handle);
            if(error != MuxerError.Success)
            {
                throw new MuxingException(error);
            }
        }

        /// <summary>
        /// Returning true tells the runtime the context was released.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            NativeMethods.DeleteMuxerContext(handle);
            return true;
        }
    }
}
