/*
 * Builds the view model for one channel's visitor chart from a list of per-interval statistics.
 * The constructor works out the peak, the totals and the empty flag. It then fills a LiveCharts
 * collection with two stacked column series: unique counts at the bottom, and total minus unique
 * on top. Both series plot each point at its list index, and the axis label formatter turns that
 * index back into a time by adding whole Periods to the earliest interval time. UpdateChart later
 * rewrites the existing points in place by matching Time, and Clone rebuilds a fresh instance from
 * the current Statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Definitions.Series;
using LiveCharts.Helpers;
using LiveCharts.Wpf;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.Reports.Visitors.Helpers;

namespace TelreRex.Reports.Visitors.ViewModels;

public class GeneralChartProperties : NotifyObject, ICloneable
{
    private LiveCharts.SeriesCollection _statisticsCollection;
    private bool _isEmpty;
    private IReadOnlyList<StatsPerInterval> _statistics;
    private double _chartMaxY;
    private int _unique;
    private int _total;

    public bool IsOverall { get; }

    public double ChartMaxY
    {
        get => _chartMaxY;
        set => SetProperty(ref _chartMaxY, value);
    }

    /// <summary>
    /// Fixed to Hours, so each X index step on the axis is read as one hour after InitialDateTime.
    /// </summary>
    public PeriodUnits Period { get; } = PeriodUnits.Hours;

    public DateTime InitialDateTime { get; }

    public Func<double, string> DateAxisLabelFormatter { get; }

    public IReadOnlyList<StatsPerInterval> Statistics
    {
        get => _statistics;
        private set => SetProperty(ref _statistics, value);
    }

    public string ChannelName { get; }

    public int Unique
    {
        get => _unique;
        set => SetProperty(ref _unique, value);
    }

    public int Total
    {
        get => _total;
        set => SetProperty(ref _total, value);
    }

    public SeriesCollection StatisticsCollection
    {
        get => _statisticsCollection;
        private set => SetProperty(ref _statisticsCollection, value);
    }

    /// <summary>
    /// Все итерации по времени пустые.
    /// </summary>
    public bool IsEmpty
    {
        get => _isEmpty;
        private set => SetProperty(ref _isEmpty, value);
    }

    /// <summary>
    /// Statistics must be non-empty, because Min and Max throw on an empty list, so an empty list
    /// fails before any series is built.
    /// </summary>
    public GeneralChartProperties(
        string channelName,
        IReadOnlyList<StatsPerInterval> stats,
        bool isOverall = false)
    {
        Statistics = stats;
        ChannelName = channelName;

        InitialDateTime = Statistics.Min(x => x.Time);
        
        ChartMaxY = Statistics.Max(x => x.TotalCount);
        Total = Statistics.Sum(x => x.TotalCount);
        Unique = Statistics.Sum(x => x.UniqueCount);
        IsOverall = isOverall;
        IsEmpty = stats.All(x=>x.TotalCount == 0);
        
        DateAxisLabelFormatter = GetDateTime;

        if (StatisticsCollection is null)
        {
            StatisticsCollection = new SeriesCollection();
        }

        // X is the point's position in the series, not its time; GetDateTime maps that position
        // back to a time for axis labels.
        var total = Mappers.Xy<TotalPerInterval>()
            .X((value, index) => index)
            .Y(value => value.DrawCount);

        var unique = Mappers.Xy<UniquePerInterval>()
            .X((value, index) => index)
            .Y(value => value.Count);

        // Unique is added first so it sits at the bottom of each stack; with TotalCount 10 and
        // UniqueCount 4 the unique column is 4 and the total series draws 6 on top, so the stack
        // reaches 10.
        AddSeries(channelName, stats, unique);
        AddSeries(channelName, stats, total);
    }

    /// <summary>
    /// The name "total" is what UpdateChart searches for to find this series again; Y is DrawCount,
    /// the part above the unique count, while Count keeps the full total.
    /// </summary>
    private void AddSeries(string cameraTitle, IEnumerable<StatsPerInterval> stats, CartesianMapper<TotalPerInterval> visitorsVmMapper)
    {
        var series = new StackedColumnSeries
        {
            Foreground = Brushes.White,
            Values = new ChartValues<TotalPerInterval>(),
            Stroke = Brushes.DimGray,
            Title = cameraTitle,
            Fill = new SolidColorBrush(ChartPalette.Gray),
            Name = "total",
            MaxColumnWidth = 200
        };

        // Registers the mapper in LiveCharts' global configuration for TotalPerInterval, so it
        // applies wherever that type is plotted, not only in this series.
        Charting.For<TotalPerInterval>(visitorsVmMapper);

        var list = stats.Select(x => new TotalPerInterval
        {
            Time = x.Time,
            Count = x.TotalCount,
            DrawCount = x.TotalCount - x.UniqueCount
        }).ToList();
        
        series.Values.AddRange(list);
        
        StatisticsCollection.Add(series);
    }

    /// <summary>
    /// Works like the total overload, but plots UniqueCount in orange under the name "unique".
    /// </summary>
    private void AddSeries(
        string cameraTitle,
        IEnumerable<StatsPerInterval> stats,
        CartesianMapper<UniquePerInterval> visitorsVmMapper)
    {
        var series = new StackedColumnSeries
        {
            Foreground = Brushes.White,
            Values = new ChartValues<UniquePerInterval>(),
            Stroke = Brushes.DimGray,
            Title = cameraTitle,
            Fill = new SolidColorBrush(ChartPalette.Orange),
            Name = "unique",
            MaxColumnWidth = 200
        };

        Charting.For<UniquePerInterval>(visitorsVmMapper);

        var list = stats.Select(x => new UniquePerInterval
        {
            Time = x.Time,
            Count = x.UniqueCount
        }).ToList();
        
        series.Values.AddRange(list);

        StatisticsCollection.Add(series);
    }

    /// <summary>
    /// Updates existing points in place rather than rebuilding the series: each point is matched to
    /// the entry in stats with the same Time. Points with no match keep their old values, and stats
    /// entries whose time is not already plotted are not added.
    /// </summary>
    public void UpdateChart(IReadOnlyList<StatsPerInterval> stats)
    {
        Statistics = stats ?? throw new ArgumentNullException(nameof(stats));

        // First throws if no series has this name; the cast relies on the series being WPF
        // elements whose Name was set in AddSeries.
        var unique = StatisticsCollection.First(x => ((FrameworkElement)x).Name == "unique");

        // Returning here skips both the total update and the summary refresh below, even though
        // Statistics has already been replaced.
        if (unique.Values is null)
        {
            return;
        }

        foreach (var value in unique.Values)
        {
            switch (value)
            {
                case UniquePerInterval uniquePerInterval:
                {
                    var dataByDate = stats.FirstOrDefault(x => x.Time == uniquePerInterval.Time);
                    if (dataByDate is not null)
                    {
                        uniquePerInterval.Count =  dataByDate.UniqueCount;
                    }

                    break;
                }
            }
        }

        var total = StatisticsCollection.First(x => ((FrameworkElement)x).Name == "total");

        if (total.Values is null)
        {
            return;
        }

        foreach (var value in total.Values)
        {
            switch (value)
            {
                case TotalPerInterval totalPerInterval:
                {
                    var dataByDate = stats.FirstOrDefault(x => x.Time == totalPerInterval.Time);
                    if (dataByDate is not null)
                    {
                        totalPerInterval.Count = dataByDate.TotalCount;
                        // Computed the same way as in the constructor, so the stacked height still
                        // equals TotalCount.
                        totalPerInterval.DrawCount = dataByDate.TotalCount - dataByDate.UniqueCount;
                    }

                    break;
                }
            }
        }

        // Throws on an empty list, like the constructor. IsEmpty is recalculated from the new stats.
        ChartMaxY = stats.Max(x => x.TotalCount);
        Total = stats.Sum(x => x.TotalCount);
        Unique = stats.Sum(x => x.UniqueCount);
        IsEmpty = stats.All(x => x.TotalCount == 0);
    }

    /// <summary>
    /// The copy gets new series built from the current Statistics, so its summary values and points
    /// are recomputed from that list.
    /// </summary>
    public object Clone()
    {
        return new GeneralChartProperties(ChannelName, Statistics, IsOverall);
    }

    /// <summary>
    /// Adds the floored position in Period units: with Hours and x 3.7 the result is
    /// InitialDateTime plus 3 hours. Any other Period throws ArgumentException.
    /// </summary>
    private DateTime GetChartDateTime(double x)
    {
        return Period switch
        {
            PeriodUnits.Milliseconds => InitialDateTime.AddMilliseconds(Math.Floor(x)),
            PeriodUnits.Seconds => InitialDateTime.AddSeconds(Math.Floor(x)),
            PeriodUnits.Minutes => InitialDateTime.AddMinutes(Math.Floor(x)),
            PeriodUnits.Hours => InitialDateTime.AddHours(Math.Floor(x)),
            PeriodUnits.Days => InitialDateTime.AddDays(Math.Floor(x)),
            _ => throw new ArgumentException()
        };
    }

    private string GetDateTime(double x)
    {
        var chartDateTime = GetChartDateTime(x);
        // A time exactly at midnight is labelled with the current culture's short date, and any
        // other time with the short time; for example, InitialDateTime at 22:00 and x 2 gives
        // midnight, shown as a date.
        var isDate = chartDateTime - chartDateTime.Date == TimeSpan.Zero;
        return chartDateTime.ToString(isDate ? "d" : "t");
    }
}
