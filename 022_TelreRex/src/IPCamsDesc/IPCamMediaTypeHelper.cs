/*
 * Extension predicates sort IPCamMediaType values into capability groups such as ONVIF, detector,
 * RTSP H.264, HTTP detector and the ADAM/MOXA group. IsRTSP_H264 and IsHTTP_DET first consult the
 * camera model's description, so a model's own media types override the fixed lists. IsAdam feeds
 * into IsDetector and IsRTSP_H264.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex.IPCamsDesc
{
    internal static class IPCamMediaTypeHelper
    {
        /// <summary>
        /// OnvifRelaysOnly counts as a pull-point type as well.
        /// </summary>
        public static bool IsOnvifPullPoint(this IPCamMediaType value)
        {
            return value == IPCamMediaType.OnvifPullPoint || value == IPCamMediaType.OnvifRelaysOnly;
        }

        public static bool IsOnvif(this IPCamMediaType value)
        {
            switch (value)
            {
                case IPCamMediaType.ONVIF:
                case IPCamMediaType.OnvifPullPoint:
                case IPCamMediaType.OnvifRelaysOnly:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Unlike IsOnvif, this excludes OnvifRelaysOnly.
        /// </summary>
        public static bool IsOnvifPTZ(this IPCamMediaType value)
        {
            switch (value)
            {
                case IPCamMediaType.ONVIF:
                case IPCamMediaType.OnvifPullPoint:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Zero, the listed plain stream types and the ADAM/MOXA group are not detectors; every
        /// other value counts as one, including numbers with no enum member.
        /// </summary>
        public static bool IsDetector(this IPCamMediaType value)
        {
            if ((int)value == 0 ||
                value == IPCamMediaType.MJpeg ||
                value == IPCamMediaType.RTSP_H264 ||
                value == IPCamMediaType.SAMSUNG_MJPEG ||
                value == IPCamMediaType.AXIS_AUDIO || value.IsAdam())
            {
                return false;
            }

            return true;
        }

        public static bool IsPTZ_On(this IPCamMediaType value)
        {
            // The unsigned cast makes any non-zero value true, negative ones included.
            return (uint)(int)value > 0U;
        }

        public static bool IsPTZ_Explicit(this IPCamMediaType value)
        {
            // Values 0 and 1 and all negative values are excluded.
            return (int)value > 1;
        }

        /// <summary>
        /// ADAM and MOXA are never RTSP. If the model has a description, a match with its MediaType
        /// gives true and with its MediaTypeMJpeg gives false; otherwise the fixed list applies,
        /// and any value with no enum member, such as a number cast by GetMediaType, counts as RTSP
        /// H.264.
        /// </summary>
        public static bool IsRTSP_H264(this IPCamMediaType value,
            IPCamModelType model, ICameraModelDescriptions descriptionList)
        {
            if (value.IsAdam())
                return false;
            var desc = descriptionList.GetModelFor((int)model);
            if (desc != null)
            {
                if ((int)value == desc.MediaType)
                    return true;
                if ((int)value == desc.MediaTypeMJpeg)
                    return false;
            }

            return value == IPCamMediaType.RTSP_UDP_NOTIFICATION ||
                   value == IPCamMediaType.RTSP_TCP_NOTIFICATION || value == IPCamMediaType.RTSP_H264 ||
                   value == IPCamMediaType.RTSP_H264_Dynacolor_DET || value == IPCamMediaType.RTSP_H264_AXIS_DET ||
                   value == IPCamMediaType.RTSP_DORDERIX_VISION_MPX_DET || value == IPCamMediaType.BewardN_H264_DET_AUDIO ||
                   value == IPCamMediaType.MicroDigital_H264_DET_AUDIO ||
                   value == IPCamMediaType.BrickCom_DET_AUDIO ||
                   value == IPCamMediaType.Panas_WV_DET_AUDIO ||
                   value == IPCamMediaType.ACTi_TCM_DET_AUDIO ||
                   value == IPCamMediaType.HUNT_DET_AUDIO ||
                   value == IPCamMediaType.HUNT_DET_AUDIO_GPIO ||
                   value == IPCamMediaType.Sunell_DET_AUDIO ||
                   value == IPCamMediaType.Etrovision_DET_AUDIO ||
                   value == IPCamMediaType.Sony_DET_AUDIO ||
                   value == IPCamMediaType.NEVIOHD_DET_AUDIO ||
                   value == IPCamMediaType.SURVEON_DET_AUDIO ||
                   value == IPCamMediaType.Dahua_DET_AUDIO ||
                   value == IPCamMediaType.SAMSUNG_RTSP_DET_AUDIO ||
                   value == IPCamMediaType.AVTECH_DET_AUDIO ||
                   value == IPCamMediaType.NOVUS_DET_AUDIO ||
                   value == IPCamMediaType.SMARTTEC_OPTi_DET_AUDIO ||
                   value == IPCamMediaType.SAMSUNG_RTSP_ANALITICS ||
                   value == IPCamMediaType.ONVIF ||
                   value == IPCamMediaType.ITECH_REGISTRATOR ||
                   value == IPCamMediaType.Genetec_ANALITICS || value == IPCamMediaType.BEWARD_Analytics ||
                   value == IPCamMediaType.TopView2_Analytics || value.IsOnvifPullPoint() ||
                   value == IPCamMediaType.TVTIntercom || value == IPCamMediaType.RaySharpAudioBackChannel ||
                   !Enum.IsDefined(typeof(IPCamMediaType), value);
        }

        /// <summary>
        /// Same list as IsRTSP_H264 minus RTSP_H264, ONVIF, TVTIntercom and
        /// RaySharpAudioBackChannel, with no model lookup. It lacks this on its parameter, so it is
        /// called as a plain static method.
        /// </summary>
        public static bool IsRTSP_H264_DET(IPCamMediaType value)
        {
            return value == IPCamMediaType.RTSP_UDP_NOTIFICATION ||
                   value == IPCamMediaType.RTSP_TCP_NOTIFICATION ||
                   value == IPCamMediaType.RTSP_H264_Dynacolor_DET ||
                   value == IPCamMediaType.RTSP_H264_AXIS_DET ||
                   value == IPCamMediaType.RTSP_DORDERIX_VISION_MPX_DET ||
                   value == IPCamMediaType.BewardN_H264_DET_AUDIO ||
                   value == IPCamMediaType.MicroDigital_H264_DET_AUDIO ||
                   value == IPCamMediaType.BrickCom_DET_AUDIO ||
                   value == IPCamMediaType.Panas_WV_DET_AUDIO ||
                   value == IPCamMediaType.ACTi_TCM_DET_AUDIO ||
                   value == IPCamMediaType.HUNT_DET_AUDIO ||
                   value == IPCamMediaType.HUNT_DET_AUDIO_GPIO ||
                   value == IPCamMediaType.Sunell_DET_AUDIO ||
                   value == IPCamMediaType.Etrovision_DET_AUDIO ||
                   value == IPCamMediaType.Sony_DET_AUDIO ||
                   value == IPCamMediaType.NEVIOHD_DET_AUDIO ||
                   value == IPCamMediaType.SURVEON_DET_AUDIO ||
                   value == IPCamMediaType.Dahua_DET_AUDIO ||
                   value == IPCamMediaType.SAMSUNG_RTSP_DET_AUDIO ||
                   value == IPCamMediaType.AVTECH_DET_AUDIO ||
                   value == IPCamMediaType.NOVUS_DET_AUDIO ||
                   value == IPCamMediaType.SMARTTEC_OPTi_DET_AUDIO ||
                   value == IPCamMediaType.SAMSUNG_RTSP_ANALITICS || value == IPCamMediaType.ITECH_REGISTRATOR ||
                   value == IPCamMediaType.Genetec_ANALITICS || value == IPCamMediaType.BEWARD_Analytics ||
                   value == IPCamMediaType.TopView2_Analytics || value.IsOnvifPullPoint() ||
                   !Enum.IsDefined(typeof(IPCamMediaType), value);
        }

        /// <summary>
        /// The model's MediaType is never HTTP detection. Its MediaTypeMJPEG counts when undefined
        /// or in the fixed list, and a null descriptionList or null lookup result falls back to the
        /// fixed list alone.
        /// </summary>
        public static bool IsHTTP_DET(this IPCamMediaType value, IPCamModelType model,
            IPCamDescriptionList descriptionList)
        {
            var desc = descriptionList?[model];
            if (desc != null)
            {
                if (value == desc.MediaType)
                    return false;
                if (value == desc.MediaTypeMJPEG)
                {
                    return !Enum.IsDefined(typeof(IPCamMediaType), value) || value.IsHTTP_DET();
                }
            }

            return value.IsHTTP_DET();
        }

        /// <summary>
        /// Fixed set of five MJPEG detector types; private, so outside callers go through the
        /// model-aware overload.
        /// </summary>
        private static bool IsHTTP_DET(this IPCamMediaType value)
        {
            return
                value == IPCamMediaType.BEVARD_N_MJPEG_DET ||
                value == IPCamMediaType.Dynacolor_mgpeg_DET ||
                value == IPCamMediaType.Etrovision_MJPEG_DET ||
                value == IPCamMediaType.D_Link_MJPEG_DET ||
                value == IPCamMediaType.DAHUA_MJPEG_DET;
        }

        public static bool IsPortHttpFixed80(IPCamMediaType mediaType)
        {
            switch (mediaType)
            {
                case IPCamMediaType.MicroDigital_H264_DET_AUDIO:
                case IPCamMediaType.Panas_WV_DET_AUDIO:
                case IPCamMediaType.Etrovision_DET_AUDIO:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Both IsDetector and IsRTSP_H264 exclude this pair.
        /// </summary>
        public static bool IsAdam(this IPCamMediaType mediaType)
        {
            return mediaType == IPCamMediaType.ADAM || mediaType == IPCamMediaType.MOXA;
        }

        public static bool IsCubeFemto(this IPCamMediaType mediaType)
        {
            return mediaType == IPCamMediaType.CubeFemto;
        }
    }
}
