/*
 * Byte hardware kinds: None is 0, then Vers 1 and Adam 2.
 */
namespace TelreRex {
	internal enum EHWType : byte {
		None = 0,
		Vers = 1,
		Adam = 2,
	}
}
