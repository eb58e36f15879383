using System.Collections.ObjectModel;
using System.Collections.Specialized;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.Play.Decoding.HeatMap;
using TelreRex.Reports.HeatMaps.Controls;

namespace TelreRex.Reports.HeatMaps;

/// <summary>
/// One channel's heat map: its intervals, the range of them chosen on the slider (null: all) and
/// the heat map summed over that range.
/// </summary>
public class HeatMapChannelReportModel : NotifyObject
{
    private readonly HeatMapChannelReport _report;
    private SliderRange _range;
    private HeatMapData _resultData;

    public HeatMapChannelReportModel(HeatMapChannelReport report)
    {
        _report = report ?? throw new ArgumentNullException(nameof(report));
        ((INotifyCollectionChanged)report.Intervals).CollectionChanged += (_, _) => ResultData = Sum(SelectedIntervals());
        _resultData = GetFullData();
    }

    public Marker SourceMarker => _report.ChannelMarker;

    public HeatMapReportRequest InitialReportRequest => _report.InitialReportRequest;

    public ReadOnlyObservableCollection<HeatMapReportInterval> AllIntervals => _report.Intervals;

    public SliderRange Range
    {
        get => _range;
        set
        {
            if (SetProperty(ref _range, value))
                ResultData = Sum(SelectedIntervals());
        }
    }

    public HeatMapData ResultData
    {
        get => _resultData;
        private set => SetProperty(ref _resultData, value);
    }

    /// <summary>
    /// The heat map of the whole requested period.
    /// </summary>
    public HeatMapData GetFullData() => Sum(AllIntervals);

    private IEnumerable<HeatMapReportInterval> SelectedIntervals() => Range is null
        ? AllIntervals
        : AllIntervals.Skip(Range.LowerValue).Take(Range.UpperValue - Range.LowerValue + 1);

    /// <summary>
    /// Adds the intervals' values cell by cell; intervals without data are skipped, and with none
    /// left there is no heat map (null).
    /// </summary>
    private static HeatMapData Sum(IEnumerable<HeatMapReportInterval> intervals)
    {
        float[] sum = null;
        int width = 0, height = 0;
        foreach (var data in intervals.Select(x => x.Data).Where(x => x is not null).ToList())
        {
            if (sum is null)
            {
                width = data.Width;
                height = data.Height;
                sum = new float[data.GetData().Length];
            }

            var values = data.GetData();
            for (var i = 0; i < sum.Length && i < values.Length; i++)
                sum[i] += values[i];
        }

        return sum is null ? null : new HeatMapData(sum, width, height);
    }
}
