using System;
using System.Linq;

namespace TelreRex.Archive
{
	/// <summary>
	/// None means no time order, and First and Last are separate bits that can be combined.
	/// </summary>
	[Flags]
	public enum PlayerReportTimeOrder : byte
	{
		/// <summary>
		/// Without time order, from file askings
		/// </summary>
		None = 0,
		/// <summary>
		/// first found by askings
		/// </summary>
		First = 0x01,
		/// <summary>
		/// last found by askings
		/// </summary>
		Last = 0x02
	}
}
