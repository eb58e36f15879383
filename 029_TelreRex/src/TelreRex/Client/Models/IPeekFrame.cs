using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public interface IPeekFrame
{
	ChannelMessage? TryPeekFrame();

	/// <summary>
	/// Returns null when no frame arrives within the timeout.
	/// </summary>
	Task<ChannelMessage?> TryPeekFrameAsync(TimeSpan timeout, CancellationToken cancellationToken);
}
