/*
 * Search inputs: the tracked channels plus left and right lengths. Channels starts as null and the
 * caller must set it.
 */
using System.Collections.ObjectModel;
using TelreRex.Client.SDK;

namespace TelreRex.PersonCheckpoint.Core;

public class FindPersonCheckpointsSessionsParameter
{
    public ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels { get; set; } = null!;
    public double LeftLength { get; set; }
    public double RightLength { get; set; }
}
