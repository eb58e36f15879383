/*
 * Plain holder for H.265 sequence parameter set values, each stored as a uint whether it is a
 * one-bit flag or a variable-length number; valid is the only bool. In the H.265 parser shown
 * here, only the VPS and SPS ids, the sub-layer count, the nesting flag, chroma_format_idc,
 * separate_colour_plane_flag and the two luma dimensions are written. The rest stay at their
 * defaults.
 */
namespace TelreRex.MobileApp.Shared
{
    public class SPSParamsH265
    {
        public uint sps_seq_parameter_set_id;
        public uint max_sub_layers_minus1;
        public uint temporal_id_nesting_flag;

        public uint sps_video_parameter_set_id;

        public uint chroma_format_idc;

        /// <summary>
        /// The parser reads this only when chroma_format_idc is 3; otherwise it keeps its previous
        /// or default value.
        /// </summary>
        public uint separate_colour_plane_flag;

        /// <summary>
        /// Luma sample counts as coded, before any conformance-window offsets are applied; the
        /// metadata parser returns this field and the height below as the picture size.
        /// </summary>
        public uint pic_width_in_luma_samples;

        public uint pic_height_in_luma_samples;

        public uint conformance_window_flag;

        public uint conf_win_left_offset;

        public uint conf_win_right_offset;

        public uint conf_win_top_offset;

        public uint conf_win_bottom_offset;

        public uint bit_depth_luma_minus8;

        public uint bit_depth_chroma_minus8;

        public uint log2_max_pic_order_cnt_lsb_minus4;

        public uint sub_layer_ordering_info_present_flag;

        public uint log2_min_luma_coding_block_size_minus3;

        public uint log2_diff_max_min_luma_coding_block_size;

        public uint log2_min_transform_block_size_minus2;

        public uint log2_diff_max_min_transform_block_size;

        public uint max_transform_hierarchy_depth_inter;

        public uint max_transform_hierarchy_depth_intra;

        public uint scaling_list_enabled_flag;

        public uint scaling_list_data_present_flag;

        public uint amp_enabled_flag;

        public uint sample_adaptive_offset_enabled_flag;

        public uint pcm_enabled_flag;

        public uint pcm_sample_bit_depth_luma_minus1;

        public uint pcm_sample_bit_depth_chroma_minus1;

        public uint log2_min_pcm_luma_coding_block_size_minus3;

        public uint log2_diff_max_min_pcm_luma_coding_block_size;

        public uint pcm_loop_filter_disabled_flag;

        public uint num_short_term_ref_pic_sets;

        public uint long_term_ref_pics_present_flag;

        public uint num_long_term_ref_pics_sps;

        public uint temporal_mvp_enabled_flag;

        public uint strong_intra_smoothing_enabled_flag;

        public uint vui_parameters_present_flag;

        public uint sps_extension_flag;

        public uint chroma_array_type;

        public uint width;

        public uint height;

        public uint fps_num;

        public uint fps_den;

        public bool valid;
    }
}
