/*
 * Base for converters that write a decoded YUV frame into a BGRA DecodedFrame. It also provides
 * helpers for inverting a plane's bytes and for aligning sizes.
 */
using System;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec
{
    internal abstract class YuvConversion
    {
        public abstract bool ConvertToBgra(NativeMethods.AVFrame currentFrame, DecodedFrame frame, GrabOptions options);

        protected static unsafe void InvertPlane(IntPtr plane, int size)
        {
            // For example, size 19 flips two 8-byte words (16 bytes) and then 3 single bytes. Each
            // byte becomes 255 minus its value.
            int bigsteps = size / 8;
            int smallsteps = size % 8;
            ulong* ptr64 = (ulong*)plane.ToPointer();
            for (int i = 0; i < bigsteps; i++)
            {
                *ptr64 = ~(*ptr64);
                ptr64++;
            }
            byte* ptr8 = (byte*)ptr64;
            for (int i = 0; i < smallsteps; i++)
            {
                *ptr8 = (byte)~(*ptr8);
                ptr8++;
            }
        }

        /// <summary>
        /// This holds only when multiply is a power of two: RoundUp(641, 32) = 672 and RoundUp(640,
        /// 32) = 640.
        /// </summary>
        protected static int RoundUp(int valueForRound, int multiply)
        {
            return (valueForRound + multiply - 1) & ~(multiply - 1);
        }
    }
}
