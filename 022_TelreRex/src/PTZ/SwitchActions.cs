namespace TelreRex.ptz
{
	/// <summary>
	/// The action codes that a session sends for each control: pan-tilt directions as the keys of a
	/// numeric keypad (8 is up), 5 home, 10 and 11 focus, 12 and 13 zoom, and 14 to stop moving.
	/// </summary>
	internal enum SwitchActions
	{
		LeftDown = 1,
		Down = 2,
		RightDown = 3,
		Left = 4,
		Home = 5,
		Right = 6,
		LeftUp = 7,
		Up = 8,
		RightUp = 9,
		FocusIn = 10,
		FocusOut = 11,
		ZoomIn = 12,
		ZoomOut = 13,
		None = 14
	}
}
