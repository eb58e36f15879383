namespace TelreRex.PTZ
{
	/// <summary>
	/// Pan-tilt directions as the protocols' command_pantilt takes them: the keys of a numeric
	/// keypad around 5, so 8 is up and 2 is down.
	/// </summary>
	internal enum Direction
	{
		DownLeft = 1,
		Down = 2,
		DownRight = 3,
		Left = 4,
		Right = 6,
		UpLeft = 7,
		Up = 8,
		UpRight = 9
	}
}
