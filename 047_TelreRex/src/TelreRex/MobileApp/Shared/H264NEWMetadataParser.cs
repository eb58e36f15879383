/*
 * Extracts the coded picture size from an H.264 sequence parameter set. Initialize strips a
 * five-byte prefix, walks the SPS fields with a bit reader that handles fixed-width and Exp-Golomb
 * codes, and stores width and height only when both are nonzero; GetWidthAndHeight returns 480 by
 * 480 until then. The size comes from macroblock counts, so cropping is not applied and each
 * dimension is a multiple of 16.
 */
using System;
using System.Linq;
using TelreRex.MobileApp.Infrastructure;
using Xamarin.Forms;

namespace TelreRex.MobileApp.Shared
{
    public sealed class H264NEWMetadataParser: IMetadataParser
    {
        private bool parsed;
        private int  w;
        private int  h;

        public (int, int) GetWidthAndHeight()
        {
            if (parsed)
            {
                return (w, h);
            }
            else
            {
                return (480, 480);
            }
        }

        public void Initialize(byte[] codecPrivateData)
        {
            // An input shorter than five bytes makes the array allocation in PrepareSPS throw; the
            // exception is logged and the default size stays in place.
            try
            {
                (int, int) size = ParseSps(codecPrivateData, codecPrivateData.Length);
                // A (0, 0) result from an out-of-range SPS id is rejected here. Exactly five input
                // bytes give the (480, 480) fallback, which passes this check and marks the size
                // parsed.
                if (size.Item1 != 0 && size.Item2 != 0)
                {
                    w      = size.Item1;
                    h      = size.Item2;
                    parsed = true;
                }
            }
            catch (Exception e)
            {
                ConsoleD.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Copies every byte after index 4, so the output is five bytes shorter and reading begins
        /// at profile_idc; a 6-byte input yields 1 byte.
        /// </summary>
        static byte[] PrepareSPS(byte[] sps)
        {
            byte[] nSPS = new byte[sps.Length - 5];
            var indNSPS=0;
            for (int index = 0; index < sps.Length; index++)
            {
                if (index > 4)
                {
                    nSPS[indNSPS++] = sps[index];
                }
            }

            return nSPS;

        }
        private static (int, int) ParseSps(byte[] sps, int len)
        {
            int i;
            int i_pic_order_cnt_type = 0;
            int i_log2_max_frame_num  = 0;
            int i_log2_max_poc_lsb = 0;
            int width      = 0;
            int height     = 0;
            sps = PrepareSPS(sps);
            if (!sps.Any())
            {
                return (480, 480);
            }

            var h264_bitstream = new BitReaderNew();
            int i_len_estimated  = len - 1;
            h264_bitstream.bs_init(sps);
            uint i_profile_idc = h264_bitstream.bs_read(8);
            h264_bitstream.bs_skip(8); //  < constraint_set0_flag(1),
            //  < constraint_set1_flag(1),
            //  < constraint_set2_flag(1),
            //  < constraint_set3_flag(1),
            //  < reserved_zero_4bits(4),

            //  < level_idc( 8 )
            uint i_level_idc     = h264_bitstream.bs_read(8);
            int  sps_ID          = h264_bitstream.bs_read_ue();
            // SPS ids are Exp-Golomb coded and must fall below 256; anything else ends parsing
            // with (0, 0).
            if ((sps_ID >= BitReaderNew.SPS_MAX) || sps_ID < 0)
            {
                return (0, 0);
            }

            switch (i_profile_idc)
            {
                // These profile_idc values carry extra chroma, bit-depth and scaling-matrix
                // fields; other profiles go straight to the frame-number field.
                case 100:
                case 110:
                case 122:
                case 244:
                case 44:
                case 83:
                case 86:
                {

                    // High profile
                    int i_chroma_format_idc = h264_bitstream.bs_read_ue();
                    if (i_chroma_format_idc == 3)
                    {
                        h264_bitstream.bs_skip(1); // separate_color_plane_flag
                    }

                    h264_bitstream
                       .bs_read_ue(); //i_bit_depth_luma_minus8
                    h264_bitstream
                       .bs_read_ue(); //i_bit_depth_chroma_minus8
                    h264_bitstream.bs_skip(1); // qpprime_y_zero_transform_bypass_flag

                    // read scaling list
                    uint i_tmp = h264_bitstream.bs_read(1);
                    if (i_tmp != 0)
                    {
                        // Eight scaling lists are present, or twelve when chroma_format_idc is 3;
                        // each is read only to step past it.
                        int i_cl = (3 != i_chroma_format_idc) ? 8 : 12;
                        for (int i_cl_index = 0; i_cl_index < i_cl; i_cl_index++)
                        {
                            i_tmp = h264_bitstream.bs_read(1);
                            if (i_tmp != 0)
                            {
                                // The first six lists hold 16 entries and the rest 64. Each delta
                                // sets next to (last + delta + 256) % 256; once next is 0 no
                                // further entries are read, e.g. last 8 and delta -8 give 0.
                                int i_source = ((i_cl_index < 6)) ? 16 : 64;
                                int i_last   = 8;
                                int i_next   = 8;
                                for (int js = 0; js < i_source; js++)
                                {
                                    if (i_next != 0)
                                    {
                                        i_tmp  = (uint)h264_bitstream
                                                      .bs_read_se();
                                        i_next = (i_last + (int)i_tmp + 256) %
                                            256;
                                    }

                                    i_last = (i_next == 0) ? i_last : i_next;
                                }
                            }
                        }
                    }
                }
                    break;
            }


            i_log2_max_frame_num = h264_bitstream.bs_read_ue();
            // Values above 12 are capped; the field matters here only for moving the reader past
            // it.
            if (i_log2_max_frame_num > 12)
            {
                i_log2_max_frame_num = 12;
            }

            width = i_log2_max_frame_num;

            i_pic_order_cnt_type = h264_bitstream.bs_read_ue();
            // Type 0 carries one more ue field, type 1 a flag, two signed offsets and a counted
            // list of signed offsets capped at 256, and type 2 nothing.
            if (i_pic_order_cnt_type == 0)
            {
                i_log2_max_poc_lsb = h264_bitstream.bs_read_ue();
                if (i_log2_max_poc_lsb > 12)
                {
                    i_log2_max_poc_lsb = 12;
                }
            }
            else if (i_pic_order_cnt_type == 1)
            {
                h264_bitstream.bs_read(1); // delta_pic_order_always_zero_flag
                h264_bitstream.bs_read_se(); // offset_for_non_ref_pic
                h264_bitstream.bs_read_se(); // offset_for_top_to_bottom_field
                int i_tmp = h264_bitstream.bs_read_ue();
                if (i_tmp > 256)
                {
                    i_tmp = 256;
                }

                for (; i_tmp > 0; i_tmp--)
                {
                    h264_bitstream
                       .bs_read_se(); // offset_for_ref_frame[i]
                }
            }

            // Steps past max_num_ref_frames and the one-bit gaps_in_frame_num_value_allowed_flag
            // to reach the picture size fields.
            h264_bitstream.bs_read_ue();
            h264_bitstream.bs_skip(1);
            int i_mb_width  = h264_bitstream.bs_read_ue();
            int i_mb_height = h264_bitstream.bs_read_ue();
            // Sizes are stored minus one in 16-pixel macroblocks: 119 and 67 give 1920 by 1088.
            int i_width     = 16 * (i_mb_width + 1);
            int i_height    = 16 * (i_mb_height + 1);
            int i_frame_mbs_only = (int)h264_bitstream.bs_read(1);
            // When frame_mbs_only_flag is 0 each height unit spans two macroblock rows, so the
            // height doubles, 1088 becoming 2176.
            i_height *= (2 - i_frame_mbs_only);

            width  = i_width;
            height = i_height;

            return (width, height);
        }
    }

    /// <summary>
    /// Cursor state for BitReaderNew: the byte buffer, the current byte index, the end index where
    /// reads stop, and i_left, the count of unread bits in the current byte, where 8 means none
    /// consumed.
    /// </summary>
    public class bs_t
    {
        public byte[] p          { get; set; }
        public int    indexStart { get; set; }
        public int    currentIndex  { get; set; }
        public int    indexFinish   { get; set; }
        public int    i_left     { get; set; }
    }

    /// <summary>
    /// The H264BSReader class. The bit wise reader is the H264 spec, referred to as 'u(n)'.
    /// </summary>
    internal class BitReaderNew
    {
        public const int SPS_MAX = 256;

        bs_t S { get; set; }

        public BitReaderNew()
        {
            S = new bs_t();
        }

        public void bs_init(byte[] p_data)
        {
            S.p          = p_data;
            S.indexStart    = 0;
            S.currentIndex     = 0;
            S.indexFinish      = p_data.Length;
            S.i_left     = 8;
        }


        /// <summary>
        /// Returns up to 32 bits most significant first, right-aligned; i_mask[n] keeps the low n
        /// bits. A 0-bit read returns 0, and at the buffer end it stops with only the bits gathered
        /// so far.
        /// </summary>
        public uint bs_read(int i_count)
        {
            uint[] i_mask = new uint[]
                            {
                                0x00, 0x01, 0x03, 0x07, 0x0f, 0x1f, 0x3f, 0x7f,
                                0xff, 0x1ff, 0x3ff, 0x7ff, 0xfff, 0x1fff, 0x3fff,
                                0x7fff, 0xffff, 0x1ffff, 0x3ffff, 0x7ffff, 0xfffff,
                                0x1fffff, 0x3fffff, 0x7fffff, 0xffffff, 0x1ffffff,
                                0x3ffffff, 0x7ffffff, 0xfffffff, 0x1fffffff,
                                0x3fffffff, 0x7fffffff, 0xffffffff
                            };
            int i_shr;
            uint i_result = 0;

            while (i_count > 0)
            {
                if (S.currentIndex >= S.indexFinish)
                {
                    break;
                }

                // Request fits in the current byte: shift the wanted bits down and mask them, e.g.
                // i_left 8 and count 3 shift by 5.
                if ((i_shr = S.i_left - i_count) >= 0)
                {
                    /* more in the buffer than requested */
                    i_result |= (uint)(S.p[S.currentIndex] >> i_shr) &
                        i_mask[i_count];
                    S.i_left -= i_count;
                    if (S.i_left == 0)
                    {
                        S.currentIndex++;
                        S.i_left = 8;
                    }

                    return i_result;
                }
                else
                {
                    /* less in the buffer than requested */
                    i_result |= (S.p[S.currentIndex] & i_mask[S.i_left]) <<
                        -i_shr;
                    i_count -= S.i_left;
                    S.currentIndex++;
                    S.i_left =   8;
                }
            }

            return i_result;
        }

        public uint bs_read1()
        {
            if (S.currentIndex < S.indexFinish)
            {
                uint i_result;

                S.i_left--;
                i_result = (uint)((S.p[S.currentIndex] >> S.i_left) & 0x01);
                if ((S.i_left) == 0)
                {
                    S.currentIndex++;
                    S.i_left = 8;
                }

                return i_result;
            }

            return 0;
        }

        /// <summary>
        /// Moves forward without a bounds check; later reads detect the end. Skipping 8 from i_left
        /// 3 gives -5, so one byte is advanced and i_left returns to 3.
        /// </summary>
        public void bs_skip(int i_count)
        {
            S.i_left -= i_count;

            if (S.i_left <= 0)
            {
                int i_bytes = (-S.i_left + 8) / 8;
                S.currentIndex     += i_bytes;
                S.i_left += 8 * i_bytes;
            }
        }

        /// <summary>
        /// Overwrites i_count bits in place, most significant first, one buffer bit at a time,
        /// stopping at the buffer end.
        /// </summary>
        public void bs_write(int i_count, uint i_bits)
        {


            while (i_count > 0)
            {
                if (S.currentIndex >= S.indexFinish)
                {
                    break;
                }

                i_count--;

                if (((i_bits >> i_count) & 0x01) == 0x01)
                {
                    S.p[S.currentIndex] |= (byte)(1 << (S.i_left - 1));
                }
                else
                {
                    S.p[S.currentIndex] &= (byte)~(1 << (S.i_left - 1));
                }

                S.i_left--;
                if (S.i_left == 0)
                {
                    S.currentIndex++;
                    S.i_left =   8;
                }
            }
        }

        /// <summary>
        /// Unsigned Exp-Golomb: counts zero bits up to the first 1, which is consumed, then adds
        /// 2^n - 1 to the next n bits. Bits 00101 give n 2 and suffix 1, so 3 + 1 = 4.
        /// </summary>
        public int bs_read_ue()
        {
            int i = 0;

            while ((bs_read1() == 0) && (S.currentIndex < S.indexFinish) && (i < 32))
            {
                i++;
            }

            return (int)((1 << i) - 1 + bs_read(i));
        }
        /// <summary>
        /// Maps the unsigned code to a signed value, odd codes positive and even codes negative: 3
        /// gives 2, 4 gives -2, 0 gives 0.
        /// </summary>
        public int bs_read_se()
        {
            int val = bs_read_ue();

            int i_tmp = val & 1;

            if (i_tmp == 0)
            {
                return -(val / 2);
            }
            else
            {
                return (val + 1) / 2;
            }

        }
    }
}
