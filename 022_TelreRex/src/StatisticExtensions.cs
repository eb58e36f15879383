/*
 * Asks a server for the list of its connected clients. After a control-permission check it sends
 * one request and awaits a task. That task completes with the first ConnectedClientsMessage seen,
 * fails if the server disconnects first, and is tied to the caller's cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
	/// <summary>
	/// Class contains methods that request statistic info from server.
	/// </summary>
	[PublicAPI]
	public static class StatisticExtensions
	{
		/// <summary>
		/// Gets list of clients that are connected to server.
		/// </summary>
		public static async Task<IReadOnlyList<ConnectedClientInfo>> GetConnectedClientsAsync(this TelreRexServer server, CancellationToken cancellationToken)
		{
			if (!server.CanControl)
				throw new Messaging.ControlPermissionException();

			var tcs = new TaskCompletionSource<IReadOnlyList<ConnectedClientInfo>>();
			using var _ = cancellationToken.TrySetCanceled(tcs);

			void OnMessageReceived(object? sender, TelreRexMessage msg)
			{
				if (msg is ConnectedClientsMessage list)
					tcs.TrySetResult(list.Clients);
			}
			void OnDisconnect(object? sender, DisconnectedEventArgs e) =>
				tcs.TrySetException(new Messaging.ServerDisconnectedException());

			// The handlers are attached before the request is sent, so a reply that arrives at
			// once still reaches the task.
			server.NewServerMessage += OnMessageReceived;
			server.Disconnected += OnDisconnect;

			try
			{
				server.SendRequest(new Messaging.GetClientListCommand());
				return await tcs.Task.ConfigureAwait(false);
			}
			finally
			{
				// Detaching them in finally means they never outlive the call.
				server.NewServerMessage -= OnMessageReceived;
				server.Disconnected -= OnDisconnect;
			}
		}
	}
}
