
/*
 * Groups record checks and recognized events for a set of channel ids at one offset;
 * IStorageRecords.Groups holds these groups.
 */
namespace TelreRex.Client.SDK;

using System.Collections.Generic;
using TelreRex.UICommon.Collections;

public sealed class RecordChecksGroup
{
    public IReadOnlyList<int> ChannelIDs { get; }
    public int Offset { get; }

    public IReadOnlyList<RecordChecks> Records { get; }
    public IReadOnlyObservableCollection<IRecognizedEvent> Events { get; }

    /// <summary>
    /// Stores all four arguments as given, so the lists are shared with the caller, not copied.
    /// </summary>
    public RecordChecksGroup(IReadOnlyList<int> channelIds,
        int offset,
        IReadOnlyList<RecordChecks> records,
        IReadOnlyObservableCollection<IRecognizedEvent> events)
    {
        ChannelIDs = channelIds;
        Offset = offset;
        Records = records;
        Events = events;
    }
}
