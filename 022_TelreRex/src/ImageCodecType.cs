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
	}
}
