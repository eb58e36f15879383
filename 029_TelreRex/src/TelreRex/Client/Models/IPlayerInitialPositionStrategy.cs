using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public interface IPlayerInitialPositionStrategy
{
	/// <summary>
	/// Picks where playback starts for the given records source.
	/// </summary>
	Task<DateTime> GetInitialPositionAsync(IRecordsSource recordsSource, CancellationToken cancellationToken);
}
