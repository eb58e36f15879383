/*
 * Declares an asynchronous lookup that returns a network credential for a given video server.
 */
using TelreRex.Enterprise.Domain.Shared;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Networking;

public interface ICredentialRepository
{
    Task<NetworkCredential> GetCredentialAsync(VideoServerId serverId, CancellationToken cancellationToken);
}
