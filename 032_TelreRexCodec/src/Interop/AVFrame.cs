using System;
using System.Runtime.InteropServices;

namespace TelreRex.Codec.Interop
{
    static partial class NativeMethods
    {
        /// <summary>
        /// Field order and sizes must match the start of the native frame struct, since
        /// PtrToStructure reads it by layout.
        /// </summary>
        public struct AVFrame
        {
            /// <summary>
            /// Plane pointers, one per plane; audio sample data starts at data[0].
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public IntPtr[] data;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public int[] linesize;

            public IntPtr extended_data;

            public int width;
            public int height;

            /**
             * number of audio samples (per channel) described by this frame
             */
            public int nb_samples;

            /**
             * format of the frame, -1 if unknown or unset
             * Values correspond to enum AVPixelFormat for video frames,
             * enum AVSampleFormat for audio)
             */
            public PixelFormat format;

            /**
             * 1 -> keyframe, 0-> not
             */
            public int key_frame;
        }
    }
}
