using TelreRex.Messaging;

namespace TelreRex;

/// <summary>
/// Creates the dispatcher through which a server sends its shared requests: its own connection at
/// first, both of its network adapters once the second one is connected.
/// </summary>
internal static class RequestDispatcherFactory
{
	public static IRequestDispatcher CreateInitialDispatcher(TelreRexServer server) => new ServerRequestDispatcher(server);

	public static async Task<IRequestDispatcher> ConnectTwoAdaptersDispatcherAsync(TelreRexServer server, string anotherAddress, CancellationToken cancellationToken)
	{
		var dispatcher = new DoubleAdapterRequestDispatcher(server);
		try
		{
			await dispatcher.ConnectAsync(anotherAddress, cancellationToken).ConfigureAwait(false);
		}
		catch
		{
			dispatcher.Dispose();
			throw;
		}

		return dispatcher;
	}

	private sealed class ServerRequestDispatcher(TelreRexServer server) : IRequestDispatcher
	{
		public void SendRequest(ISerializableCommand request) => server.SendRequest(request);

		public void Dispose()
		{
		}
	}
}
