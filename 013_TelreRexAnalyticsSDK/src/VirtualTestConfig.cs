/*
 * Pairs an id with a destination rectangle, both fixed at construction.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
	public class VirtualTestConfig
	{
		public string Id { get; }

		public RectangleF Dest { get; }

		public VirtualTestConfig(string id, RectangleF dest)
		{
			Id = id;
			Dest = dest;
		}
	}
}
