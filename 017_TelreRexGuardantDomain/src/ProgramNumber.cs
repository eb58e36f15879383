/*
 * Program numbers as 16-bit values, written as a ushort before each program body.
 */
namespace TelreRex.Guardant.Domain;

public enum ProgramNumber : ushort
{
	Enterprise = 1,
	Analytics = 2,
	NVR = 3,
	MiddleWare = 4,
}
