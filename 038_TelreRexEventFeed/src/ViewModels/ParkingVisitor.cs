/*
 * Exports parking history: the same five columns as the current-occupancy export plus exit time
 * and exit channel.
 */
using System.IO;
using TelreRex.Client.Localization;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.ViewModels;

public class ParkingVisitor : BaseVisitor
{
    protected override IEnumerable<(string Name, Func<ParkingViewModel, string> Value)> Columns { get; } =
    [
        (Global.Language.Number, x => x.Number),
        (Global.Language.Country, x => x.Country),
        (Global.Language.Duration, GetDuration),
        (Global.Language.EnterTime, x => GetTime(x.EnterEvent.Timestamp)),
        (Global.Language.EnterChannel, x => x.EnterEvent.ChannelName),
        (Global.Language.ExitTime, x => GetTime(x.ExitEvent?.Timestamp)),
        (Global.Language.ExitChannel, x => x.ExitEvent?.ChannelName)
    ];

    public ParkingVisitor(StreamWriter streamWriter) : base(streamWriter)
    {
    }
}
