/*
 * Byte states 0 to 3, with Normal at 0 as the default.
 */
namespace TelreRex {
	internal enum EVersState : byte {
		Normal = 0,
		Alarm = 1,
		Damage = 2,
		Attention = 3
	}
}
