/*
 * The sign gives the direction; magnitude 1 is one frame, 2 a jump, 3 continuous, and 0 stops.
 */
namespace TelreRex.Archive
{
	internal enum PlayDirection : sbyte
	{
		BackwardContinuous = -3,
		BackwardJump = -2,
		BackwardOneFrame = -1,
		Stop = 0,
		ForwardOneFrame = 1,
		ForwardJump = 2,
		ForwardContinuous = 3
	}
}
