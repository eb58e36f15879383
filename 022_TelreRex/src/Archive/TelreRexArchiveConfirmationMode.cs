/*
 * Two archive confirmation modes: Video (0) and Events (1).
 */
using JetBrains.Annotations;

namespace TelreRex.Archive
{
	[PublicAPI]
	public enum TelreRexArchiveConfirmationMode
	{
		Video,
		Events
	}
}
