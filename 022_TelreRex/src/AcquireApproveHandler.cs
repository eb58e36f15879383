/*
 * Callback type taking the sending server, a token string and cancellation.
 */
using System.Threading;

namespace TelreRex {
	public delegate void AcquireApproveHandler(EnterpriseApprovedServer sender, string token, CancellationToken cancellationToken);
}
