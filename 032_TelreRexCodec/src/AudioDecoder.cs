/*
 * Decodes compressed audio packets through a native decoder context. The constructor creates and
 * opens the context from the codec parameters. Each Decode call pushes one packet and pops one
 * frame, and GetDecodedData then reads that frame, so it follows a Decode that returned true. AAC
 * output comes from the native conversion; any other codec is copied from the frame's first plane.
 */
using System;
using System.Runtime.InteropServices;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
    /// <summary>
    /// Any audio decoder
    /// AAC output is converted by the native decoder, other codecs return the raw frame samples.
    /// </summary>
    public class AudioDecoder : IAudioDecoder
    {
        internal readonly DecoderContextHandle Context;
        public AudioCodecParameters Parameters { get; }

        public AudioDecoder(AudioCodecParameters parameters)
        {
            Parameters = parameters;
            // Only software decoding is used here, and the native parameter pointer is zero, so
            // the audio parameter struct alone configures the context.
            Context = new DecoderContextHandle(parameters.CodecType, HWAccelType.None);
            Context.Initialize(System.IntPtr.Zero, Parameters);
        }

        public bool Decode(byte[] buffer, int offset, int count)
        {
            unsafe
            {
                // fixed pins the array so the pointer stays valid during the native push. An
                // offset outside the array, or an empty array, throws IndexOutOfRangeException
                // before any native call.
                fixed (byte* pointer = &buffer[offset])
                {
                    return Decode(new IntPtr(pointer), count);
                }
            }
        }

        public bool Decode(IntPtr ptr, int count)
        {
            if (Context.Push(ptr, count) == false) return false;
            if (Context.Pop() == false) return false;
            return true;
        }

        public byte[] GetDecodedData()
        {
            if (Parameters.CodecType == CodecType.AAC)
            {
                return Context.AACConvert();
            }

            var frame = Context.GetCurrentFrame();
            var data = frame.data[0];
            var stride = frame.linesize[0];
            // Two bytes per sample are taken from plane 0, so 1024 samples give 2048 bytes.
            var bytes = new byte[frame.nb_samples * 2];
            Marshal.Copy(data, bytes, 0, bytes.Length);
            return bytes;
        }

        public void Dispose()
        {
            Context.Dispose();
        }
    }
}
