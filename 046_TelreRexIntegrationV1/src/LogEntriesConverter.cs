using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

/// <summary>
/// Turns the server's log entries into the client's: when, from which server, who (address and
/// name) and whether a user or the server made it. The client's typed log messages for the
/// server's kinds of entries are not in this code, so each entry comes as an
/// UnknownTypeLogMessage whose Content names its kind and carries its text where it has one.
/// </summary>
internal sealed class LogEntriesConverter(Marker serverMarker)
{
	public Client.SDK.LogMessage Convert(Messaging.LogMessage message) => new UnknownTypeLogMessage
	{
		Timestamp = message.Timestamp,
		Source = serverMarker,
		SenderAddress = message.SenderAddress?.ToString(),
		SenderName = message.SenderName,
		Type = message is Messaging.UserActionMessage ? TypeOfEventMessage.UserEvent : TypeOfEventMessage.ServerEvent,
		Content = message switch
		{
			Messaging.UnknownTypeLogMessage unknown => unknown.Content,
			Messaging.ParseErrorLogMessage parseError => parseError.Content,
			_ => message.GetType().Name
		}
	};
}
