/*
 * Disposable check of network interfaces that reports problems to the given reporter and returns a
 * bool asynchronously.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace TelreRex {
	[PublicAPI]
	public interface ICamerasNetworkInterfacesChecker : IDisposable {
		Task<bool> CheckNetworkInterfacesAsync(INetworkInterfaceErrorsReporter reporter, CancellationToken cancellationToken);
	}
}
