/*
 * Disposable interface that sets a server's network parameters and its clock asynchronously, each
 * call with a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Discovery
{
	public interface IServerConfigurer : IDisposable
	{
		Task SetNetworkParametersAsync(string inn, string ip, string mask, CancellationToken cancellationToken);

		Task SetTimeAsync(DateTime time, CancellationToken cancellationToken);
	}
}
