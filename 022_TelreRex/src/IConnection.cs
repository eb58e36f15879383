/*
 * Connects asynchronously into a non-null task, raises NewMedia per media packet and Disconnected,
 * and publishes property changes.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace TelreRex {
	public interface IConnection : INotifyPropertyChanged {
		event EventHandler<DisconnectedEventArgs> Disconnected;

		event EventHandler<MediaPacket> NewMedia;
		bool IsConnected { get; }
		[NotNull]
		Task ConnectAsync(CancellationToken cancellationToken);

		void Close();
	}
}
