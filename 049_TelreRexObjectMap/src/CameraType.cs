/*
 * Lists four camera kinds; Outdoors is zero, so it is the default value.
 */
namespace TelreRex.ObjectMap
{
	public enum CameraType
	{
		Outdoors,
		Indoors,
		Ptz,
		Fisheye
	}
}
