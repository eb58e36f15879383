using System.ComponentModel;

namespace TelreRex.IPCamsDesc
{
	/// <summary>
	/// Description holds the model label, and members without one have no Description attribute.
	/// </summary>
	internal enum IPCamModelType : int
	{
		[Description("Jpeg")] Неизвестная_Jpeg = 0,
		[Description("MJpeg")] Неизвестная_MJpeg,
		[Description("207")] AXIS_207,
		[Description("223M")] AXIS_223M,
		[Description("Eye 702")] IQ_eye_702,
		[Description("211M")] AXIS_211M,
		Arecont_Vision,
		[Description("Old PTZ models")] AXIS_PTZ,
		[Description("206")] AXIS_206,
		[Description("207MW")] AXIS_207MW,
		[Description("892")] DorderixVision_892,
		Samsung_Depricated,
		[Description("RTSP_H264")] Неизвестная_RTSP_H264,
		[Description("M1011")] AXIS_M1011,
		DYNACOLOR,
		[Description("Mpx")] DorderixVision_Mpx,
		[Description("N1310x/N35110")] Beward_N13100,
		[Description("Old models")] AXIS,
		MicroDigital,
		BrickCom,
		[Description("WV_SP30X")] Panasonic_WV_SP30X,
		[Description("BD Серия")] Beward_BD_Серия,
		[Description("M2/M3/M5/S2")] Evidence_Apix_Box,
		[Description("IPC11")] RVi_IPC11,
		[Description("PixelPro")] GANZ_ZN_C,
		[Description("ACTi")] ACTi_TCM,
		Hunt,
		[Description("C")] J2000_C,
		Sunell,
		[Description("Sunell PTZ")] Sunell_PTZ_Depricated,
		[Description("IPC 21/31/33/51")] RVi_IPC_21_31,
		[Description("PTZ")] RVi_PTZ_Depricated,
		[Description("B/D/P")] J2000_B_D_P,
		[Description("SD")] J2000_SD,
		Etrovision,
		[Description("M1/DOME E2")] Evidence_Dome_M2,
		Sony,
		iTech,
		ITX,
		LTV_IP,
		[Description("NEVIO_HD")] EverFocus_NEVIO_HD,
		[Description("HD_Series")] EverFocus_HD_Series,
		Surveon,
		[Description("3S Vision")] _3S_Vision,
		[Description("IPC-22/23/32/41/42/52")] Dahua,
		Samsung,
		Onvif,
        /// <summary>
        /// Explicit value set apart from the implicit range: 10000 + 6348 = 16348.
        /// </summary>
        Beward_Intercom = 16348, // 10 000 + 6348
		/// <summary>
		/// 15000 + 6070 = 21070.
		/// </summary>
		Beward_B_Intercom = 21070, // 15 000 + 6070
		/// <summary>
		/// Any camera whose model is not known; the JPEG fallback model.
		/// </summary>
		Unknow = Неизвестная_Jpeg,
		/// <summary>
		/// Recorders and encoders and their channels, at the indexes that IPCamDescriptionList
		/// names (the XM recorder at its D1 index, the XM encoder at its AHD index).
		/// </summary>
		XM_Регистратор = 14772, // IPCamDescriptionList.XmRegD1Index
		XM_Encoder = 15467, // IPCamDescriptionList.XmRegAHDIndex
		XM_Регистратор_Channel = 15163, // IPCamDescriptionList.XmRegD1Channel
		XM_Encoder_Channel = 16382, // IPCamDescriptionList.XmRegAHDChannel
		DAHUA_REGISTRATOR = 16476, // IPCamDescriptionList.DAHUARegIndex
		DAHUA_REGISTRATOR_CHANNEL = 16505, // IPCamDescriptionList.DAHUARegChannelIndex
		DominationDahuaEncoder = 18719, // IPCamDescriptionList.DominationDahuaEncoderIndex
		DominationDahuaEncoderChannel = 18720 // IPCamDescriptionList.DominationDahuaChannelIndex
	}
}
