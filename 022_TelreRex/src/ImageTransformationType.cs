/*
 * Rotations in 90-degree steps numbered 0 to 3, with None as 0.
 */
namespace TelreRex {
	public enum ImageTransformationType {
		None = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3,
	}
}
