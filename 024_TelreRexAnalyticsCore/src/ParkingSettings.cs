/*
 * Describes parking options and the entry and exit directions; with no constructors, the reference
 * and nullable members start null and IsEnabled starts false.
 */
using System;

namespace TelreRex.Analytics.Core
{
	public class ParkingSettings
	{
		public bool IsEnabled
		{
			get;
			set;
		}

		public Guid? ParkingID
		{
			get;
			set;
		}

		public ParkingEntrance Enter
		{
			get;
			set;
		}

		public ParkingEntrance Exit
		{
			get;
			set;
		}
	}

	public class ParkingEntrance
	{
		public MovingDirection? Direction
		{
			get;
			set;
		}
	}
}
