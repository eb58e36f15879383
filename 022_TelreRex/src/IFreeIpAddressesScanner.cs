/*
 * Disposable scanner that asynchronously returns free addresses between a first and last IP for a
 * given prefix length.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace TelreRex {
	[PublicAPI]
	public interface IFreeIpAddressesScanner : IDisposable {
		Task<IReadOnlyList<IPAddress>> ScanToFreeAddressesAsync(IPAddress firstIp, IPAddress lastIp, int prefixLength, CancellationToken cancellationToken);
	}
}
