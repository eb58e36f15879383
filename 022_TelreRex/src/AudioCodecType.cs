/*
 * Byte codes for audio codecs; the later alias members reuse existing values, so, for example, Raw
 * and PCM are the same value 3.
 */
namespace TelreRex {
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
		MPA = 13,
		// ConfigGUI's (012) names.
		Unknown = Generic,
		G711uLaw = G711ULaw,
		G726 = G726_32kbps,
		Raw = PCM,
		MPEG1Layer2 = MPA,
		ACC = AAC,
		ADPCM = 14,
		MPEG1Layer3 = 15,
		MPEG2Layer3 = 16,
		DTS = 17,
		WMA = 18,
		MPEG4AAC = 19
	}
}
