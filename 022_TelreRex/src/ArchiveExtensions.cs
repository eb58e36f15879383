/*
 * Asks the server to flush its storage and waits asynchronously until an AddFileSignal arrives or
 * the server disconnects, requiring control permission first.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Messaging;
using TelreRex.Utils;
 
namespace TelreRex
{
    [PublicAPI]
    public static class ArchiveExtensions
    {

        public static async Task FlushStorageAsync(
            this TelreRexServer server, CancellationToken cancellationToken)
        {
            if (!server.CanControl)
                throw new ControlPermissionException();

            var tcs = new TaskCompletionSource<int>();
            using (cancellationToken.TrySetCanceled(tcs))
            {
                EventHandler<DisconnectedEventArgs> onDisconnect = (_, _) => tcs.TrySetException(new ServerDisconnectedException());
                EventHandler<TelreRexMessage> onNewMessage = (_, msg) =>
                {
                    if (msg is AddFileSignal)
                        tcs.TrySetResult(0);
                };

                // Handlers are attached before the request is sent, so a reply that arrives
                // quickly is not missed; only the first TrySet call settles the task.
                server.NewServerMessage += onNewMessage;
                server.Disconnected += onDisconnect;
                try
                {
                    server.SendRequest(new FlushStorageCommand());
                    await tcs.Task.ConfigureAwait(false);
                }
                finally
                {
                    // Unsubscribing in finally detaches both handlers whether the wait completes,
                    // faults or is cancelled.
                    server.NewServerMessage -= onNewMessage;
                    server.Disconnected -= onDisconnect;
                }
            }
        }
    }
}
