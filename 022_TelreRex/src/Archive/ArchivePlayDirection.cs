/*
 * Signed-byte play direction: the sign gives the way, and Stop is 0.
 */
namespace TelreRex.Archive {
	public enum ArchivePlayDirection : sbyte {
		Backward = -3,
		Stop = 0,
		Forward = 3
	}
}
