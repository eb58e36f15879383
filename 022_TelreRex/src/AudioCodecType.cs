namespace TelreRex {
	/// <summary>
	/// Stored as a byte. Existing numeric values must keep their positions.
	/// </summary>
	public enum AudioCodecType : byte {
		Generic = 0,
		GSM = 1,
		Hikvision = 2,
		PCM = 3,
		G711ULaw = 4,
		G711ALaw = 5,
		G726_16kbps = 6,
		G726_24kbps = 7,
		G726_32kbps = 8,
		G726_40kbps = 9,
		G722 = 10,
		G729 = 11,
		AAC = 12,
		MPA = 13
	}
}
