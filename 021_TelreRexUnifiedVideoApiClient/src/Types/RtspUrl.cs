/*
 * Carries the single "rtspurl" JSON field as a string, with no checks on its form.
 */
using System.Text.Json.Serialization;

namespace TelreRex.UnifiedVideoApiClient.Types
{
	public record RtspUrl(
		[property: JsonPropertyName("rtspurl")] string Url
	)
	{
	}
}
