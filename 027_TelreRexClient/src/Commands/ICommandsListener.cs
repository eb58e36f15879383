/*
 * A disposable source of commands whose listening runs as the exposed task once started.
 */
namespace TelreRex.Client.Commands;

public interface ICommandsListener : IDisposable
{
    Task ListenTask { get; }
    void StartListen();
}
