/*
 * Wraps the JSON "cameras" array as a read-only list of Camera records.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TelreRex.UnifiedVideoApiClient.Types
{
	public record Cameras(
		[property: JsonPropertyName("cameras")] IReadOnlyList<Camera> List
	)
	{
	}
}
