/*
 * Owns a fixed-size block of unmanaged memory that is freed when the handle is released, and
 * reports that size to the garbage collector as memory pressure while the block is held. WriteTo
 * copies the block out into a stream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace TelreRex.Export
{
    public sealed class ExportMessageDataHandle : SafeHandleZeroOrMinusOneIsInvalid, IMessageData
    {
        public int Size { get; }
        public bool IsEmpty { get; }

        public ExportMessageDataHandle(int size) 
            : base(ownsHandle: true)
        {
            Size = size;
            // A size below 1 marks the block as empty, and then no memory pressure is added here
            // or removed in ReleaseHandle, so the two calls stay paired.
            IsEmpty = Size < 1;
        
            SetHandle(Marshal.AllocHGlobal(size));
            if (!IsEmpty)
                GC.AddMemoryPressure(Size);
        }

        protected override bool ReleaseHandle()
        {
            if (handle == IntPtr.Zero)
                return false;
            
            if (!IsEmpty)
                GC.RemoveMemoryPressure(Size);
            
            Marshal.FreeHGlobal(handle);
            handle = IntPtr.Zero;

            return true;
        }

        public void WriteTo(Stream stream)
        {
            // The copy goes through one managed buffer of 80 KB. A 200 KB block goes out as writes
            // of 80, 80 and 40 KB, and an empty block writes nothing.
            const int chunk = 80 * 1024;
            var buffer = new byte[chunk];
            var remain = Size;
        
            while (remain > 0)
            {
                var offset = Size - remain;
                var copy = Math.Min(remain, buffer.Length);
            
                Marshal.Copy(handle + offset, buffer, 0, copy);
                stream.Write(buffer, 0, copy);
                remain -= copy;
            }
        }
    }

}
