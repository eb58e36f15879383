/*
 * Exports vehicles currently in the parking lot: number, country, duration, entry time and entry
 * channel, with no exit columns.
 */
using System.IO;
using TelreRex.Client.Localization;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.ViewModels;

public class NowInParkingVisitor : BaseVisitor
{
    /// <summary>
    /// The column list and its localized labels are built once per instance, when it is
    /// constructed.
    /// </summary>
    protected override IEnumerable<(string Name, Func<ParkingViewModel, string> Value)> Columns { get; } =
    [
        (Global.Language.Number, x => x.Number),
        (Global.Language.Country, x => x.Country),
        (Global.Language.Duration, GetDuration),
        (Global.Language.EnterTime, x => GetTime(x.EnterEvent.Timestamp)),
        (Global.Language.EnterChannel, x => x.EnterEvent.ChannelName)
    ];

    public NowInParkingVisitor(StreamWriter streamWriter) : base(streamWriter)
    {
    }
}
