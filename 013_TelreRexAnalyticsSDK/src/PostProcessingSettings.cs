/*
 * Holds parking and repeated-passage settings, either of which may be null.
 */
using System.Diagnostics.CodeAnalysis;

namespace TelreRex.Analytics.SDK
{
	public class PostProcessingSettings
	{
		[MaybeNull]
		public ParkingSettings Parking { get; set; }

		[MaybeNull]
		public RepeatedPassageSettings RepeatedPassage { get; set; }
	}
}
