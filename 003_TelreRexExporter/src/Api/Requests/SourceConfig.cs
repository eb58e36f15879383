/*
 * Describes where archive footage is read from, as a JSON request body whose "type_connection"
 * value picks either a direct connection with username and password or a connection through a
 * platform URL with a token. Both forms share the address, channel, time range, and the audio and
 * flush flags.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Exporter.Api.Requests;

[JsonPolymorphic(TypeDiscriminatorPropertyName = "type_connection")]
[JsonDerivedType(typeof(DirectSourceConfig), "direct")]
[JsonDerivedType(typeof(PlatformSourceConfig), "platform")]
public abstract class SourceConfig
{
	[JsonPropertyName("host")]
	public string Host { get; init; } = string.Empty;
	
	[JsonPropertyName("port")]
	public ushort Port { get; init; }
	
	[JsonPropertyName("channel")]
	public int Channel { get; init; }
	
	/// <summary>
	/// DateTime.MinValue is the value that remains when the request omits this field.
	/// </summary>
	[JsonPropertyName("start_position")]
	public DateTime StartPosition { get; init; } = DateTime.MinValue;
	
	[JsonPropertyName("end_position")]
	public DateTime EndPosition { get; init; } = DateTime.MinValue;
	
	[JsonPropertyName("with_audio")]
	public bool? WithAudio { get; init; } = false;
	
	[JsonPropertyName("force_flush")]
	public bool? ForceFlush { get; init; } = false;
}

public sealed class DirectSourceConfig : SourceConfig 
{
	[JsonPropertyName("username")]
	public string Username { get; init; } = string.Empty;
	
	[JsonPropertyName("password")]
	public string Password { get; init; } = string.Empty;
}

public sealed class PlatformSourceConfig : SourceConfig
{
	[JsonPropertyName("platform_url")]
	public required Uri PlatformUrl { get; init; }

	[JsonPropertyName("inn")]
	public string Inn { get; init; } = string.Empty;

	[JsonPropertyName("platform_jwt")]
	public string PlatformJwt { get; init; } = string.Empty;
}
