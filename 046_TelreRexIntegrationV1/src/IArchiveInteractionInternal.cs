/*
 * Extends the public archive interaction with change notification and disposal. It also adds
 * next-frame-time lookup over a channel list, queue clearing and waiting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

internal interface IArchiveInteractionInternal : IArchiveInteraction, INotifyPropertyChanged, IDisposable
{
	/// <summary>
	/// Returns false when no frame time is found, and the forward flag picks the direction of the
	/// search.
	/// </summary>
	bool TryGetNextFrameTime(IReadOnlyList<int> channelsIds, bool forward, out DateTime nextFrameTime);
	void ClearChannelsQueues();
	Task WaitForMessageOrStop(CancellationToken cancellationToken);
}
