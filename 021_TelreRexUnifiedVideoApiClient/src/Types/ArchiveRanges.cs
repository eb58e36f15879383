/*
 * Deserializes JSON that pairs a camera id with an array of time intervals.
 */
using System.Text.Json.Serialization;

namespace TelreRex.UnifiedVideoApiClient.Types
{
	internal record ArchiveRanges(
		[property:JsonPropertyName("cameraid")] int CameraI,
		[property:JsonPropertyName("ranges")] UnixTimeInterval[] Ranges
	)
	{

	}
}
