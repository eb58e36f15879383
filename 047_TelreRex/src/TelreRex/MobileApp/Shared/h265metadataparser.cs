/*
 * Reads the picture size of an H.265 stream from its codec private data, given as Annex B NAL
 * units. Initialize hands the bytes to the nested parser, which scans for start codes and reads
 * each two-byte NAL header until it reaches the first SPS unit. That unit's remaining bytes have
 * emulation-prevention bytes removed and are decoded through profile_tier_level up to the luma
 * width and height. GetWidthAndHeight then reads those two fields from the shared ParsedSps
 * object. Initialize must run first; otherwise the fields are still zero and the fallback size is
 * returned.
 */
using TelreRex.MobileApp.Infrastructure;
using System;

namespace TelreRex.MobileApp.Shared
{
    public class H265MetadataParser : IMetadataParser
    {
        /// <summary>
        /// Holds the parsed SPS between Initialize and GetWidthAndHeight. It is reused across
        /// calls, so a second Initialize overwrites only the fields it reaches and leaves the
        /// others from the earlier parse.
        /// </summary>
        readonly H265CodecPrivateDataParser _intertnalParser = new H265CodecPrivateDataParser();

        /// <summary>
        /// Returns the luma sample width and height as read from the SPS, with no
        /// conformance-window cropping applied.
        /// </summary>
        public (int, int) GetWidthAndHeight()
        {
            var parsedSps = _intertnalParser.ParsedSps;
            var realWidth = (int)parsedSps.pic_width_in_luma_samples;
            var realHeight = (int)parsedSps.pic_height_in_luma_samples;

            // Both dimensions must be under 100 for the fallback: 64x48 becomes 320x240, while
            // 64x200 is returned unchanged. Zero values from a failed or missing parse also land
            // here.
            if (realWidth < 100
                && realHeight < 100)
            {
                return (320, 240);
            }

            return (realWidth, realHeight);
        }

        /// <summary>
        /// The bool from Parse is discarded, so a stream without a readable SPS is not reported
        /// here; it shows up only as the fallback size.
        /// </summary>
        public void Initialize(byte[] codecPrivateData)
        {
            _intertnalParser.Parse(codecPrivateData);
        }

        /// <summary>
        /// Reads Annex B NAL units until an SPS, then strips emulation-prevention bytes and
        /// decodes the SPS up to the picture size.
        /// </summary>
        public class H265CodecPrivateDataParser
        {
            /// <summary>
            /// A single reader is reused for two inputs: first the codec private data, then, after
            /// Reset, the filtered SPS bytes.
            /// </summary>
            BitReader _bitReader;

            /// <summary>
            /// Getter-only, so the same instance is kept for the life of the parser and filled in
            /// place.
            /// </summary>
            public SPSParamsH265 ParsedSps { get; }

            public H265CodecPrivateDataParser()
            {
                _bitReader = new BitReader();
                ParsedSps = new SPSParamsH265();
            }

            /// <summary>
            /// Reads the profile, tier and level block so the reader ends just before the SPS id;
            /// the values gathered in pt are not returned. When profile_tier_level is 0, nothing is
            /// read. With no sub-layers, the general part takes 2+1+5+32+4+43+1+8 = 96 bits.
            /// </summary>
            void profile_tier_level(uint profile_tier_level, uint maxNumSubLayersMinus1)
            {
                GstH265ProfileTierLevel pt = new GstH265ProfileTierLevel();

                if (profile_tier_level != 0)
                {
                    pt.profile_space = _bitReader.GetBits(2);
                    pt.tier_flag = _bitReader.GetBits(1);
                    pt.profile_idc = _bitReader.GetBits(5);

                    // 32 single-bit compatibility flags, one per profile index; flags 1 to 7 steer
                    // the branches below.
                    for (uint j = 0; j < 32; j++)
                    {
                        pt.profile_compatibility_flag[j] = _bitReader.GetBits(1);
                    }

                    pt.progressive_source_flag = _bitReader.GetBits(1);
                    pt.interlaced_source_flag = _bitReader.GetBits(1);
                    pt.non_packed_constraint_flag = _bitReader.GetBits(1);
                    pt.frame_only_constraint_flag = _bitReader.GetBits(1);

                    // Either branch consumes 43 bits, as nine one-bit constraint flags plus 34
                    // reserved bits or as 43 reserved bits. The bit position after this block is
                    // therefore the same either way.
                    if (pt.profile_idc == 4 || pt.profile_compatibility_flag[4] != 0 ||
                        pt.profile_idc == 5 || pt.profile_compatibility_flag[5] != 0 ||
                        pt.profile_idc == 6 || pt.profile_compatibility_flag[6] != 0 ||
                        pt.profile_idc == 7 || pt.profile_compatibility_flag[7] != 0)
                    {
                        pt.general_max_12bit_constraint_flag = _bitReader.GetBits(1);
                        pt.general_max_10bit_constraint_flag = _bitReader.GetBits(1);
                        pt.general_max_8bit_constraint_flag = _bitReader.GetBits(1);
                        pt.general_max_422chroma_constraint_flag = _bitReader.GetBits(1);
                        pt.general_max_420chroma_constraint_flag = _bitReader.GetBits(1);
                        pt.general_max_monochrome_constraint_flag = _bitReader.GetBits(1);
                        pt.general_intra_constraint_flag = _bitReader.GetBits(1);
                        pt.general_one_picture_only_constraint_flag = _bitReader.GetBits(1);
                        pt.general_lower_bit_rate_constraint_flag = _bitReader.GetBits(1);
                        pt.general_reserved_zero_34bits = _bitReader.GetBits(34);
                    }
                    else
                    {
                        pt.general_reserved_zero_43bits = _bitReader.GetBits(43);
                    }

                    // Either branch reads exactly one bit.
                    if (pt.profile_idc >= 1 && pt.profile_idc <= 5 ||
                        pt.profile_compatibility_flag[1] != 0 ||
                        pt.profile_compatibility_flag[2] != 0 ||
                        pt.profile_compatibility_flag[3] != 0 ||
                        pt.profile_compatibility_flag[4] != 0 ||
                        pt.profile_compatibility_flag[5] != 0)
                    {
                        pt.general_inbld_flag = _bitReader.GetBits(1);
                    }
                    else
                    {
                        pt.general_reserved_zero_bit = _bitReader.GetBits(1);
                    }

                    pt.level_idc = _bitReader.GetBits(8);

                    // Two presence bits per sub-layer; a maxNumSubLayersMinus1 of 0 reads none.
                    for (uint i = 0; i < maxNumSubLayersMinus1; i++)
                    {
                        pt.sub_layer_profile_present_flag[i] = _bitReader.GetBits(1);
                        pt.sub_layer_level_present_flag[i] = _bitReader.GetBits(1);
                    }

                    // Pads the presence flags to eight entries of 2 bits each. For
                    // maxNumSubLayersMinus1 = 3 that is 3 x 2 bits of flags plus 5 x 2 bits of
                    // padding, 16 bits in all, which holds for any value above 0.
                    if (maxNumSubLayersMinus1 > 0)
                    {
                        for (uint i = maxNumSubLayersMinus1; i < 8; i++)
                        {
                            pt.reserved_zero_2bits[i] = _bitReader.GetBits(2);
                        }
                    }


                    // Per-sub-layer profile and level data, read only for the sub-layers whose
                    // presence flags were set above; a sub-layer with both flags 0 adds no bits.
                    for (uint i = 0; i < maxNumSubLayersMinus1; i++)
                    {
                        if (pt.sub_layer_profile_present_flag[i] != 0)
                        {
                            pt.sub_layer_profile_space[i] = _bitReader.GetBits(2);
                            pt.sub_layer_tier_flag[i] = _bitReader.GetBits(1);
                            pt.sub_layer_profile_idc[i] = _bitReader.GetBits(5);

                            for (uint j = 0; j < 32; j++)
                            {
                                pt.sub_layer_profile_compatibility_flag[i][j] = _bitReader.GetBits(1);
                            }

                            pt.sub_layer_progressive_source_flag[i] = _bitReader.GetBits(1);
                            pt.sub_layer_interlaced_source_flag[i] = _bitReader.GetBits(1);
                            pt.sub_layer_non_packed_constraint_flag[i] = _bitReader.GetBits(1);
                            pt.sub_layer_frame_only_constraint_flag[i] = _bitReader.GetBits(1);

                            // Same 43-bit split as the general profile, decided by this
                            // sub-layer's profile idc and its own compatibility flags.
                            if (pt.sub_layer_profile_idc[i] == 4 || pt.sub_layer_profile_compatibility_flag[i][4] != 0 ||
                                pt.sub_layer_profile_idc[i] == 5 || pt.sub_layer_profile_compatibility_flag[i][5] != 0 ||
                                pt.sub_layer_profile_idc[i] == 6 || pt.sub_layer_profile_compatibility_flag[i][6] != 0 ||
                                pt.sub_layer_profile_idc[i] == 7 || pt.sub_layer_profile_compatibility_flag[i][7] != 0)
                            {
                                pt.sub_layer_max_12bit_constraint_flag[i] = _bitReader.GetBits(1);
                                pt.sub_layer_max_10bit_constraint_flag[i] = _bitReader.GetBits(1);
                                pt.sub_layer_max_8bit_constraint_flag[i] = _bitReader.GetBits(1);
                                pt.sub_layer_max_422chroma_constraint_flag[i] = _bitReader.GetBits(1);
                                pt.sub_layer_max_420chroma_constraint_flag[i] = _bitReader.GetBits(1);
                                pt.sub_layer_max_monochrome_constraint_flag[i] = _bitReader.GetBits(1);
                                pt.sub_layer_intra_constraint_flag[i] = _bitReader.GetBits(1);
                                pt.sub_layer_one_picture_only_constraint_flag[i] = _bitReader.GetBits(1);
                                pt.sub_layer_lower_bit_rate_constraint_flag[i] = _bitReader.GetBits(1);
                                pt.sub_layer_reserved_zero_34bits[i] = _bitReader.GetBits(34);
                            }
                            else
                            {
                                pt.sub_layer_reserved_zero_43bits[i] = _bitReader.GetBits(43);
                            }

                            if (pt.sub_layer_profile_idc[i] >= 1 && pt.sub_layer_profile_idc[i] <= 5 ||
                                pt.sub_layer_profile_compatibility_flag[1].Length != 0 ||
                                pt.sub_layer_profile_compatibility_flag[2].Length != 0 ||
                                pt.sub_layer_profile_compatibility_flag[3].Length != 0 ||
                                pt.sub_layer_profile_compatibility_flag[4].Length != 0 ||
                                pt.sub_layer_profile_compatibility_flag[5].Length != 0)
                            {
                                pt.sub_layer_inbld_flag[i] = _bitReader.GetBits(1);
                            }
                            else
                            {
                                pt.sub_layer_reserved_zero_bit[i] = _bitReader.GetBits(1);
                            }
                        }

                        // The 8-bit level idc depends only on the level presence flag, not on the
                        // profile presence flag.
                        if (pt.sub_layer_level_present_flag[i] != 0)
                        {
                            pt.sub_layer_level_idc[i] = _bitReader.GetBits(8);
                        }
                    }
                }
            }

            /// <summary>
            /// Decodes the SPS from its first payload byte and stops after the picture height, so
            /// later SPS fields are not read; the reader must already hold the filtered bytes.
            /// Returns false when the reader throws, and fields read before the exception keep
            /// their new values.
            /// </summary>
            bool ParseSPS()
            {
                try
                {
                    // The 4-bit video parameter set id, 3-bit sub-layer count minus one and 1-bit
                    // nesting flag together fill the first byte.
                    ParsedSps.sps_video_parameter_set_id = _bitReader.GetBits(4);
                    ParsedSps.max_sub_layers_minus1 = _bitReader.GetBits(3);
                    ParsedSps.temporal_id_nesting_flag = _bitReader.GetBits(1);

                    // Passing 1 forces the profile-tier-level block to be read; it has to be
                    // consumed because nothing marks where it ends.
                    profile_tier_level(1, ParsedSps.max_sub_layers_minus1);

                    // From here on the fields are variable-length, read with GetUEValue, so their
                    // positions depend on every bit read before.
                    ParsedSps.sps_seq_parameter_set_id = _bitReader.GetUEValue();
                    ParsedSps.chroma_format_idc = _bitReader.GetUEValue();
                    // The colour-plane flag is present only when chroma_format_idc is 3; for other
                    // values ParsedSps keeps whatever it already held.
                    if (ParsedSps.chroma_format_idc == 3)
                    {
                        ParsedSps.separate_colour_plane_flag = _bitReader.GetBits(1);
                    }

                    // Width and height follow directly, and they are the last fields this parser
                    // reads.
                    ParsedSps.pic_width_in_luma_samples = _bitReader.GetUEValue();
                    ParsedSps.pic_height_in_luma_samples = _bitReader.GetUEValue();
                }
                catch (Exception ex)
                {
                    // Any exception, such as one from reading past the buffer, is logged and
                    // turned into a false result.
                    ConsoleD.WriteLine(ex.StackTrace);
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Consumes bytes at the current position, counting zeros; a 1 after at least two zeros
            /// ends the start code, as in 00 00 00 01 or 00 00 01. Any other byte, or a 1 after
            /// fewer than two zeros, returns false with that byte already consumed. If the data
            /// runs out while only zeros were read, the loop ends and true is returned.
            /// </summary>
            bool ParseNalStartCode()
            {
                var isValid = false;
                uint numZeros = 0;
                uint nextByte;

                while (_bitReader.AvailableData)
                {
                    nextByte = _bitReader.GetBits(8);
                    if (nextByte == 0)
                        numZeros++;
                    else if (nextByte == 1 && numZeros >= 2)
                    {
                        break;
                    }
                    else
                    {
                        return isValid;
                    }
                }

                isValid = true;
                return isValid;
            }

            /// <summary>
            /// Advances past the rest of the current NAL unit to just after the next start code;
            /// returns false when the data ends first.
            /// </summary>
            bool SkipToNextStartCode()
            {
                uint numZeros = 0;
                while (_bitReader.AvailableData)
                {
                    var nextByte = _bitReader.GetBits(8);
                    if (nextByte == 1 && numZeros >= 2)
                    {
                        return true;
                    }
                    // Counts only an unbroken run of zeros, and any non-zero byte resets it, so 00
                    // 05 00 01 is not taken as a start code.
                    numZeros = nextByte == 0 ? numZeros + 1 : 0;
                }
                // Reached when the data ends without another start code; Parse then stops looping.
                return false;
            }

            /// <summary>
            /// Copies the remaining bytes into rbspBytes, dropping each 0x03 that follows two zero
            /// bytes, so 00 00 03 01 becomes 00 00 01. It reads exactly rbspBytes.Length bytes, so
            /// each dropped byte leaves one trailing zero at the end of the array. The result is
            /// always true.
            /// </summary>
            bool FilterNal(byte[] rbspBytes)
            {
                uint i;
                uint nextByte;
                uint numZero = 0;
                uint dstIndex = 0;
                for (i = 0; i < rbspBytes.Length; i++)
                {
                    nextByte = _bitReader.GetBits(8);
                    // After a dropped byte the zero run restarts at 0, so in 00 00 03 00 00 03
                    // both 0x03 bytes are removed.
                    if (numZero >= 2 && nextByte == 3)
                    {
                        numZero = 0;
                    }
                    else
                    {
                        numZero = nextByte == 0 ? (numZero + 1) : 0;
                        rbspBytes[dstIndex] = (byte)nextByte;
                        dstIndex++;
                    }
                }

                return true;
            }

            /// <summary>
            /// Returns true only when the first SPS NAL unit found has its fields through the
            /// picture size read.
            /// </summary>
            public bool Parse(byte[] codecPrivateData)
            {
                // With a length of 0 or 1 the reader is not reset and keeps whatever data and
                // position it held before; a null array throws here.
                if (codecPrivateData.Length > 1)
                {
                    _bitReader.Reset(codecPrivateData);
                }

                // One NalUnit instance is reused for every header read.
                var nalu = new NalUnit();
                bool isSpsParsed = false;

                // parse nal start code
                var hasNal = ParseNalStartCode();
                while (hasNal)
                {
                    // The 16-bit header is split into 1+6+6+3 bits, which leaves the reader at the
                    // first payload byte.
                    nalu.Forbidden_zero_bit = _bitReader.GetBits(1);
                    nalu.Nal_unit_type = (NALU_TYPE)_bitReader.GetBits(6);
                    nalu.Nal_ref_idc = _bitReader.GetBits(6);
                    nalu.temporal_id_plus1 = _bitReader.GetBits(3);
                    
                    // Only an SPS NAL unit is parsed; any other type is skipped with ParsedSps
                    // unchanged.
                    if (nalu.Nal_unit_type == NALU_TYPE.GST_H265_NAL_SPS)
                    {
                        //  filter nal unit
                        byte[] nalVideoPacketRBSP = new byte[_bitReader.AvailableBytes];
                        // The buffer is sized to everything left in the reader, so it takes the
                        // SPS payload plus any NAL units after it; ParseSPS reads only its start.
                        if (FilterNal(nalVideoPacketRBSP))
                        {
                            // parse sps
                            _bitReader.Reset(nalVideoPacketRBSP);
                            if (ParseSPS())
                            {
                                isSpsParsed = true;
                            }
                        }
                        // Stops at the first SPS even if it failed to parse, because after Reset
                        // the reader holds only the filtered bytes and the original data can no
                        // longer be scanned.
                        break;
                    }

                    // For any other NAL type, the rest of that unit is skipped; the loop ends when
                    // no further start code is found.
                    hasNal = SkipToNextStartCode();
                }

                return isSpsParsed;
            }

            /// <summary>
            /// Scratch holder for the fields read by profile_tier_level. The sub-layer arrays have
            /// 6 entries, reserved_zero_2bits has 8, and each compatibility array has 32.
            /// </summary>
            class GstH265ProfileTierLevel
            {
                public uint profile_space;
                public uint tier_flag;
                public uint profile_idc;
                public uint general_inbld_flag;
                public uint general_reserved_zero_bit;

                public uint[] reserved_zero_2bits;

                public uint[] profile_compatibility_flag;

                public uint progressive_source_flag;
                public uint interlaced_source_flag;
                public uint non_packed_constraint_flag;
                public uint frame_only_constraint_flag;
                public uint general_max_12bit_constraint_flag;
                public uint general_max_10bit_constraint_flag;
                public uint general_max_8bit_constraint_flag;
                public uint general_max_422chroma_constraint_flag;
                public uint general_max_420chroma_constraint_flag;
                public uint general_max_monochrome_constraint_flag;
                public uint general_intra_constraint_flag;
                public uint general_one_picture_only_constraint_flag;
                public uint general_lower_bit_rate_constraint_flag;
                public uint general_reserved_zero_34bits;
                public uint general_reserved_zero_43bits;
                public uint level_idc;

                public uint[] sub_layer_profile_present_flag;

                public uint[] sub_layer_level_present_flag;

                public uint[] sub_layer_profile_space;

                public uint[] sub_layer_tier_flag;

                public uint[] sub_layer_profile_idc;

                public uint[][] sub_layer_profile_compatibility_flag;

                public uint[] sub_layer_progressive_source_flag;

                public uint[] sub_layer_interlaced_source_flag;

                public uint[] sub_layer_non_packed_constraint_flag;

                public uint[] sub_layer_frame_only_constraint_flag;

                public uint[] sub_layer_max_12bit_constraint_flag;


                public uint[] sub_layer_max_10bit_constraint_flag;

                public uint[] sub_layer_max_8bit_constraint_flag;

                public uint[] sub_layer_max_422chroma_constraint_flag;

                public uint[] sub_layer_max_420chroma_constraint_flag;

                public uint[] sub_layer_max_monochrome_constraint_flag;

                public uint[] sub_layer_intra_constraint_flag;

                public uint[] sub_layer_one_picture_only_constraint_flag;

                public uint[] sub_layer_lower_bit_rate_constraint_flag;

                public uint[] sub_layer_reserved_zero_34bits;

                public uint[] sub_layer_reserved_zero_43bits;

                public uint[] sub_layer_inbld_flag;

                public uint[] sub_layer_reserved_zero_bit;

                public uint[] sub_layer_level_idc;

                public GstH265ProfileTierLevel()
                {
                    sub_layer_tier_flag = new uint[6];
                    sub_layer_profile_present_flag = new uint[6];
                    sub_layer_level_present_flag = new uint[6];
                    sub_layer_profile_space = new uint[6];
                    sub_layer_profile_idc = new uint[6];
                    // Jagged array holding one 32-entry flag array per sub-layer, created up front
                    // so the read loop can index [i][j] directly.
                    sub_layer_profile_compatibility_flag = new uint[6][];
                    for (var i = 0; i < 6; i++)
                    {
                        sub_layer_profile_compatibility_flag[i] = new uint[32];
                    }
                    sub_layer_progressive_source_flag = new uint[6];
                    sub_layer_interlaced_source_flag = new uint[6];
                    sub_layer_non_packed_constraint_flag = new uint[6];
                    sub_layer_frame_only_constraint_flag = new uint[6];
                    sub_layer_level_idc = new uint[6];
                    reserved_zero_2bits = new uint[8];
                    profile_compatibility_flag = new uint[32];
                    sub_layer_max_12bit_constraint_flag = new uint[6];
                    sub_layer_max_10bit_constraint_flag = new uint[6];
                    sub_layer_max_8bit_constraint_flag = new uint[6];
                    sub_layer_max_422chroma_constraint_flag = new uint[6];
                    sub_layer_max_420chroma_constraint_flag = new uint[6];
                    sub_layer_max_monochrome_constraint_flag = new uint[6];
                    sub_layer_intra_constraint_flag = new uint[6];
                    sub_layer_one_picture_only_constraint_flag = new uint[6];
                    sub_layer_lower_bit_rate_constraint_flag = new uint[6];
                    sub_layer_reserved_zero_34bits = new uint[6];
                    sub_layer_reserved_zero_43bits = new uint[6];
                    sub_layer_inbld_flag = new uint[6];
                    sub_layer_reserved_zero_bit = new uint[6];
                    sub_layer_level_idc = new uint[6];
                }
            };
        }
    }
}
