/*
 * Immutable result of one player report log entry: camera filters, flags, time order and four
 * timestamps.
 */
using TelreRex.Archive;

namespace TelreRex
{
    internal record PlayerReport(IReadOnlyList<PlayerFilter> Cameras,
                                 PlayerMiscMask MiscMask, bool IsExport, PlayerReportTimeOrder TimeOrder,
                                 DateTime RangeMin, DateTime RangeMax, DateTime ReportBegin, DateTime ReportEnd);
}
