namespace TelreRex.Client.SDK;

/// <summary>
/// Tells event messages from the server apart from those made by a user.
/// </summary>
public enum TypeOfEventMessage {
    ServerEvent,
    UserEvent,
    /// <summary>
    /// An event of the client itself, from no server or user.
    /// </summary>
    System,
    FromServer = ServerEvent,
    FromUser = UserEvent,
    /// <summary>
    /// A server log message's kinds: the server's own information, or a user's action.
    /// </summary>
    Info = ServerEvent,
    UserAction = UserEvent
}
