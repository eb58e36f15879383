/*
 * Maps one camera's JSON object to a record; the "pts" field feeds HasPtz, and "status" is read
 * into the CameraStatus type.
 */
using System.Text.Json.Serialization;

namespace TelreRex.UnifiedVideoApiClient.Types
{
	public record Camera(
		[property: JsonPropertyName("id")] int Id,
		[property: JsonPropertyName("channel")] int Channel,
		[property: JsonPropertyName("status")] CameraStatus Status,
		[property: JsonPropertyName("pts")] bool HasPtz,
		[property: JsonPropertyName("title")] string Title,
		[property: JsonPropertyName("recording")] bool IsRecording
	)
	{
	}
}
