/*
 * Handles raw 16-bit PCM without native code by swapping the two bytes of each sample and keeping
 * the result until the next Decode.
 */
using System;
using System.Runtime.InteropServices;

namespace TelreRex.Codec.Export
{
    public class PcmDecoder : IAudioDecoder
    {
        public CodecType CodecType { get; } = CodecType.PCM;

        /// <summary>
        /// Starts empty, so GetDecodedData before any Decode returns a zero-length array.
        /// </summary>
        byte[] _result = Array.Empty<byte>();

        public bool Decode(byte[] buffer, int offset, int count)
        {
            var buffer1 = new byte[count];
            Buffer.BlockCopy(buffer, offset, buffer1, 0, count);

            // Swaps each byte pair, so 12 34 56 becomes 34 12 56; an odd trailing byte stays where
            // it is.
            for (int i = 1; i < buffer1.Length; i += 2)
            {
                var temp = buffer1[i - 1];
                buffer1[i - 1] = buffer1[i];
                buffer1[i] = temp;
            }
            _result = buffer1;
            return true;
        }

        /// <summary>
        /// Copies the native bytes into a managed array first, so the swap never writes to the
        /// caller's memory.
        /// </summary>
        public bool Decode(IntPtr ptr, int count)
        {
            var data = new byte[count];
            Marshal.Copy(ptr, data, 0, count);
            return Decode(data, 0, data.Length);
        }

        public byte[] GetDecodedData()
        {
            return _result;
        }

        /// <summary>
        /// Nothing native is held, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
