namespace TelreRex {
	/// <summary>
	/// Stored as a byte. The numbers must stay fixed.
	/// </summary>
	public enum ImageCodecType : byte {
		TelreRexPicture = 0,
		Mjpeg = 1,
		Hikvision = 2,
		Mpeg4 = 3,
		H264 = 4,
		H265 = 5,
		// ConfigGUI's (012) names: the server's own picture is a JPEG.
		Jpeg = TelreRexPicture,
		Unknown = 6,
		Hevc = 7,
		AV1 = 8,
	}
}
