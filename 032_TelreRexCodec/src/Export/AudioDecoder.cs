/*
 * Decodes compressed audio through a native decoder context that is created and opened in the
 * constructor and freed on Dispose. Each Decode call pushes one packet into the context and pops
 * one frame back. GetDecodedData then copies that frame's first plane into a new managed array, so
 * it has to come after a successful Decode.
 */
using TelreRex.Codec.Interop;
using System;
using System.Runtime.InteropServices;

namespace TelreRex.Codec.Export
{
    public class AudioDecoder : IAudioDecoder
    {
        /// <summary>
        /// Owns the native decoder; disposing it deletes the native context.
        /// </summary>
        internal readonly DecoderContextHandle Context;

        public AudioDecoder(CodecType codecType)
        {
            this.CodecType = codecType;
            this.Context = new DecoderContextHandle(codecType);
            // Opens with no extra parameters; a failure throws CodecException, so a constructed
            // decoder is always open.
            this.Context.Initialize(IntPtr.Zero);
        }

        public CodecType CodecType { get; }

        public unsafe bool Decode(byte[] buffer, int offset, int count)
        {
            // Pinning keeps the array in place only until Decode returns; &buffer[offset] needs
            // offset inside the array, so a zero-length segment at the end throws
            // IndexOutOfRangeException.
            fixed (byte* p = &buffer[offset])
            {
                return Decode(new IntPtr(p), count);
            }
        }

        /// <summary>
        /// Returns true only if both Push and Pop return zero; at most one frame is read per
        /// packet.
        /// </summary>
        public bool Decode(IntPtr ptr, int count)
        {
            if (!Context.Push(ptr, count))
            {
                return false;
            }

            if (!Context.Pop())
            {
                return false;
            }

            return true;
        }

        public byte[] GetDecodedData()
        {
            var data = Context.GetCurrentFrame();

            var firstptr = data.data[0];
            var size = data.linesize[0];
            // Copies two bytes per sample from plane 0, so nb_samples 1024 gives 2048 bytes.
            var bytes = new byte[data.nb_samples * 2];
            Marshal.Copy(firstptr, bytes, 0, bytes.Length);
            return bytes;
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }
}
