/*
 * Commands listener that does nothing: starting and disposing have no effect, and ListenTask is
 * already completed.
 */
using TelreRex.Client.Commands;
using System.Threading.Tasks;

namespace TelreRex.Client.TraceSystem
{
    class EmptyCommandsListener : ICommandsListener
    {
        public void Dispose()
        {
        }

        public void StartListen()
        {
        }

        public Task ListenTask { get; } = Task.CompletedTask;
    }
}
