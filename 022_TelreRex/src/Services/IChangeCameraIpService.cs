/*
 * Disposable service that reaches a camera at currentIp and currentPort and gives it newIP with a
 * subnet prefix length.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace TelreRex.Services
{
	[PublicAPI]
	public interface IChangeCameraIpService : IDisposable
	{
		Task ChangeIpAsync(IPAddress currentIp, ushort currentPort, IPAddress newIP, int prefixLength, CancellationToken cancellationToken);
	}
}
