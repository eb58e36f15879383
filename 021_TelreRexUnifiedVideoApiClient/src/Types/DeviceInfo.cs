/*
 * Holds device details read from JSON as plain strings; "ptz-status" is also kept as an unparsed
 * string, not a flag.
 */
using System.Text.Json.Serialization;

namespace TelreRex.UnifiedVideoApiClient.Types
{
	public record DeviceInfo(
		[property: JsonPropertyName("firmware_version")] string FirmWare,
		[property: JsonPropertyName("vendor")] string Vendor,
		[property: JsonPropertyName("model")] string Model,
		[property: JsonPropertyName("serial_number")] string SerialNumber,
		[property: JsonPropertyName("ptz-status")] string PtzStatus
	)
	{
	}
}
