/*
 * Disposable ONVIF camera discovery: results arrive through GetDiscoveredOnvifCamerasAsync,
 * per-address failures through IPCamError with an address and error code, and the two IP-conflict
 * methods run asynchronously over an address range or pattern with a prefix length.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace TelreRex {
	[PublicAPI]
	public interface IOnvifCamerasDiscoveryService : IDisposable {
		event EventHandler<IPCamErrorArgs> IPCamError;

		Task<IReadOnlyList<DiscoveredOnvifCamera>> GetDiscoveredOnvifCamerasAsync(CancellationToken cancellationToken);
		void Discovery();
		void Clear();
		void StartMaster();
		Task ResolveIpConflictsAsync(IPAddress firstIp, IPAddress lastIp, int prefixLength, CancellationToken cancellationToken);
		Task CreateIpConflictsAsync(IPAddress pattern, IPAddress newIp, int prefixLength, CancellationToken cancellationToken);
	}
}
