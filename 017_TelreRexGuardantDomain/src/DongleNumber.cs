/*
 * Dongle numbers stored in one byte; Universal takes the top value 0xFF.
 */
namespace TelreRex.Guardant.Domain;

public enum DongleNumber : byte
{
	Enterprise = 1,
	Analytics = 2,
	NVR = 3,
	MiddleWare = 4,
	Universal = 0xFF,
}
