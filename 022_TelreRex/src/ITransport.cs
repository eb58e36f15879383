/*
 * Disposable message transport: ConnectAsync opens it, LoginAsync returns the granted AccessLevel,
 * SendRequest sends commands, and incoming messages, errors and disconnection arrive as events.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;

namespace TelreRex {
	interface ITransport : IDisposable {
		bool IsConnected { get; }

		int ProtocolVersion { get; }

		event EventHandler<TelreRexMessage> NewMessage;
		event EventHandler<ErrorEventArgs> Error;
		event EventHandler Disconnected;

		Task ConnectAsync(CancellationToken cancellationToken);

		void SendRequest(ISerializableCommand request);

		Task<AccessLevel> LoginAsync(CancellationToken cancellationToken);
	}
}
