/*
 * Maps a JSON interval whose "from" and "to" values are read as 32-bit integers.
 */
using System.Linq;
using System.Text.Json.Serialization;

namespace TelreRex.UnifiedVideoApiClient.Types
{
	internal record UnixTimeInterval(
		[property:JsonPropertyName("from")] int From,
		[property:JsonPropertyName("to")] int To
	)
	{

	}
}
