/*
 * Asynchronously checks a server's signed message against a public key for a given host and port,
 * yielding a NetworkCredential; the signature and key come as byte segments.
 */
using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Networking
{
	public interface IUplinkServerSignChecker
	{
		Task<NetworkCredential> TryCheckSignatureAndGetCredentialAsync(VideoServerId serverId, string title, string remoteHost, ushort port,
			byte[] message, ArraySegment<byte> sign, ArraySegment<byte> publicKey, CancellationToken cancellationToken);
	}
}
