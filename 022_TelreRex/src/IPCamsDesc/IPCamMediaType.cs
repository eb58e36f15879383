namespace TelreRex.IPCamsDesc
{
	/// <summary>
	/// Values from 0 to 32 are implicit, so inserting a member there shifts every number after it.
	/// </summary>
	internal enum IPCamMediaType : int
	{
		Jpeg = 0,
		MJpeg,
		AXIS_DET,
		IQeye,
		Arecont_Vision,
		AXIS_AUDIO,
		AXIS_DET_AUDIO,
		DORDERIX_VISION_DET_AUDIO,
		SAMSUNG_MJPEG,
		SAMSUNG_MJPEG_DET,
		RTSP_H264,
		RTSP_H264_AXIS_DET,
		RTSP_H264_Dynacolor_DET,
		Dynacolor_mgpeg_DET,
		RTSP_DORDERIX_VISION_MPX_DET,
		BewardN_H264_DET_AUDIO,
		MicroDigital_H264_DET_AUDIO,
		BrickCom_DET_AUDIO,
		Panas_WV_DET_AUDIO,
		ACTi_TCM_DET_AUDIO,
		HUNT_DET_AUDIO,
		Sunell_DET_AUDIO,
		Etrovision_DET_AUDIO,
		Sony_DET_AUDIO,
		NEVIOHD_DET_AUDIO,
		SURVEON_DET_AUDIO,
		RTSP_UDP_NOTIFICATION,
		RTSP_TCP_NOTIFICATION,
		Dahua_DET_AUDIO,
		SAMSUNG_RTSP_DET_AUDIO,
		AVTECH_DET_AUDIO,
		NOVUS_DET_AUDIO,
		SMARTTEC_OPTi_DET_AUDIO,
		/// <summary>
		/// Explicit values start here and leave gaps, so they must stay as they are.
		/// </summary>
		BEVARD_N_MJPEG_DET = 36,
		SAMSUNG_RTSP_ANALITICS = 37,
		Etrovision_MJPEG_DET = 40,
		Genetec_ANALITICS = 46,
		SAMSUNG_MJPEG_ANALITICS = 48,
		HUNT_DET_AUDIO_GPIO = 49,
		ONVIF = 50,
		ITECH_REGISTRATOR = 52,
		D_Link_MJPEG_DET = 53,
		DAHUA_MJPEG_DET = 54,
		ADAM = 55,
		BEWARD_Analytics = 65,
		TopView2_Analytics = 67,
		OnvifPullPoint = 80,
		AutoConnectToOnvifCam = 82,
		OnvifRelaysOnly = 83,
		TVTIntercom = 84,
		RaySharpAudioBackChannel = 89,
		CubeFemto = 90,
        MOXA = 91,
		ItTechCamera3D = 92,
		// Gpio gives this media type a temperature and humidity sensor; its number is not known from
		// this code and is taken past the last one.
		TEMP_HUM_AUDIO_GPIO = 93,
		// The channel's ipptz setting takes these beside the media types: 0, which turns IP PTZ off
		// (IP PTZ on a plain JPEG stream), 1, which follows the channel's media type (as
		// TelreRexExtensions.IsIPPtzKindOfOnvif reads it), and -1 for a value not read yet.
		Unknown = -1,
		Disabled = Jpeg,
		Auto = MJpeg
    }
}
