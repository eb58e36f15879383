using TelreRex.Messaging;

namespace TelreRex;

/// <summary>
/// Requests that a connection makes on its transport while it connects.
/// </summary>
internal static class TransportExtensions
{
	/// <summary>
	/// Asks for every setting and waits for the dump; the settings themselves reach the connection
	/// through its messages.
	/// </summary>
	public static Task RequestAllSettings(this ITransport session, CancellationToken cancellationToken)
		=> ((TransportBase)session).RequestAsync(GetCommand.AllSettings, m => m is AllSettingsMessage or CorruptedAllSettingsMessage, cancellationToken);

	/// <summary>
	/// Asks for the server's time and waits for its value.
	/// </summary>
	public static Task RequestTimeAsync(this ITransport session, CancellationToken cancellationToken)
		=> ((TransportBase)session).RequestAsync(GetCommand.Time, m => m is ValueReply { Key: "time" or "server.time" }, cancellationToken);
}
