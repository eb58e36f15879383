/*
 * Result of a reconnect attempt, made of a success flag and a message.
 */
namespace ConfigGUI.ViewModel;

public interface IReconnectStatus
{
    string Message { get; }
    bool Success { get; }
}
