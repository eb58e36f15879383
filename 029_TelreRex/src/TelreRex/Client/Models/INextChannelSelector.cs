using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.Models;

public interface INextChannelSelector<
	#if NET5_0_OR_GREATER
	T> where T : IPeekFrame
	#else
	T> where T : IPeekFrame
	#endif
{
	Task<T> GetNextAsync(IReadOnlyList<T> channels, TimeSpan timeout, CancellationToken cancellationToken);
}
