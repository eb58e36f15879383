namespace TelreRex.Client.SDK;

/// <summary>
/// Tells event messages from the server apart from those made by a user.
/// </summary>
public enum TypeOfEventMessage {
    ServerEvent,
    UserEvent
}
