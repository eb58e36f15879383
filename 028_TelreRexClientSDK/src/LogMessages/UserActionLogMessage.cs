namespace TelreRex.Client.SDK;

/// <summary>
/// An action of a user of the server (a log-in, a snapshot, what a player or the live view asked for, a user event raised).
/// </summary>
public abstract class UserActionLogMessage : LogMessage;
