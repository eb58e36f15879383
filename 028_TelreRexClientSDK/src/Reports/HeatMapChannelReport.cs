/*
 * Holds the heat-map intervals for one channel together with the request that produced them. The
 * intervals are exposed read-only, and AddInterval appends to them.
 */
using System.Collections.ObjectModel;

namespace TelreRex.Client.SDK.Reports;

public class HeatMapChannelReport
{
    private readonly ObservableCollection<HeatMapReportInterval> _intervals = new();

    public HeatMapChannelReport(Marker channelMarker, HeatMapReportRequest initialRequest)
    {
        ChannelMarker = channelMarker ?? throw new ArgumentNullException(nameof(channelMarker));
        InitialReportRequest = initialRequest;
        Intervals = new ReadOnlyObservableCollection<HeatMapReportInterval>(_intervals);
    }

    public Marker ChannelMarker { get; }

    public ReadOnlyObservableCollection<HeatMapReportInterval> Intervals { get; }

    public HeatMapReportRequest InitialReportRequest { get; }

    /// <summary>
    /// Also returns true when no intervals were added, because All over an empty collection is
    /// true.
    /// </summary>
    public bool IsEmptyData()
    {
        return _intervals.All(interval => interval.IsNoData);
    }

    public void AddInterval(HeatMapReportInterval interval)
    {
        // A null interval is rejected here, before it can reach IsEmptyData, which reads IsNoData
        // on every element.
        if (interval == null)
        {
            throw new ArgumentNullException(nameof(interval));
        }

        _intervals.Add(interval);
    }
}
