/*
 * Models a pie chart: ChartData holds one slice's title, count, percentage and brush, and
 * PieChartProperties turns a list of slices into LiveCharts series. The constructor builds one
 * PieSeries per slice, each holding a single ObservableValue. UpdateChart later copies new counts
 * into the existing slices by title, recomputes their percentages and writes the counts into those
 * ObservableValues by position, so the chart updates in place instead of being rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LiveCharts;
using LiveCharts.Defaults;
using TelreRex.Client.SDK;

namespace TelreRex.Reports.Visitors.ViewModels
{
    public class ChartData : NotifyObject
    {
        private int _value;

        public string Title { get; }

        /// <summary>
        /// Setting Value raises a change notification but does not refresh Percent; callers must
        /// call ComputePercent afterwards.
        /// </summary>
        public int Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public double Percent { get; private set; }

        public Brush Fill { get; }

        public ChartData(string title, int value, double percent, Brush fill)
        {
            Title = title;
            Value = value;
            Percent = percent;
            Fill = fill;
        }

        /// <summary>
        /// Stores this slice's share of total on a 0–100 scale; because total is a double, the
        /// division is not integer division, so Value 3 of total 12 gives 25. A zero total gives 0
        /// instead of dividing by zero.
        /// </summary>
        public void ComputePercent(double total)
        {
            Percent = total == 0 ? 0 : Value / total * 100;
            // Percent has a plain private setter that raises nothing, so the notification is sent
            // by hand here.
            OnPropertyChanged(nameof(Percent));
        }

    }

    public class PieChartProperties : NotifyObject, ICloneable
    {
        private SeriesCollection _statisticsCollection;
        private IReadOnlyList<ChartData> _chartDataCollection;

        public bool IsOverall { get; }

        public IReadOnlyList<ChartData> ChartDataCollection
        {
            get => _chartDataCollection;
            private set => SetProperty(ref _chartDataCollection, value);
        }

        public SeriesCollection StatisticsCollection
        {
            get => _statisticsCollection;
            private set => SetProperty(ref _statisticsCollection, value);
        }

        public bool IsEmpty { get; private set; }

        public string ChannelName { get; }

        public PieChartProperties(string channelName, IReadOnlyList<ChartData> chartDataCollection, bool isOverall = false)
        {
            ChartDataCollection = chartDataCollection ?? throw new ArgumentNullException(nameof(chartDataCollection));
            IsOverall = isOverall;
            ChannelName = channelName;
            // IsEmpty is true when all counts sum to zero, which includes an empty list.
            IsEmpty = ChartDataCollection.Sum(x => x.Value) == 0;

            FillStatistics(ChartDataCollection);
        }

        private void FillStatistics(IReadOnlyList<ChartData> chartDataCollection)
        {
            if (chartDataCollection == null) throw new ArgumentNullException(nameof(chartDataCollection));

            // The constructor is the only caller, and StatisticsCollection is still null at that
            // point, so each instance gets its own new collection.
            if (StatisticsCollection == null)
            {
                StatisticsCollection = new SeriesCollection ();
            }

            foreach (var chartData in chartDataCollection)
            {
                // Each slice becomes one series holding exactly one ObservableValue; UpdateChart
                // depends on this layout to change values without recreating series.
                var series = new LiveCharts.Wpf.PieSeries 
                { 
                    Title = chartData.Title,
                    Fill = chartData.Fill,
                    Values = new ChartValues<ObservableValue> { new(chartData.Value) }, 
                    StrokeThickness = 0 
                };
                StatisticsCollection.Add(series);
            }
        }

        public void UpdateChart(IReadOnlyList<ChartData> chartDataCollection)
        {
            if (chartDataCollection == null) throw new ArgumentNullException(nameof(chartDataCollection));
            
            IsEmpty = chartDataCollection.Sum(x => x.Value) == 0;
            // The total comes from the incoming list, not from the current slices: incoming counts
            // 2 and 6 give a total of 8, so the matching slices get 25 and 75.
            var total = chartDataCollection.Sum(x => x.Value);

            foreach (var chartData in ChartDataCollection)
            {
                var newChartData = chartDataCollection.FirstOrDefault(x => x.Title == chartData.Title);

                // Existing slices whose title is not in the incoming list keep their old Value and
                // Percent.
                if (newChartData == null) continue;

                chartData.Value = newChartData.Value;
                chartData.ComputePercent(total);
            }

            // Entry i is written into series i whatever its title, so the incoming list must have
            // the same order as the constructor's list and no more entries than there are series.
            for (var i = 0; i < chartDataCollection.Count; i++)
            {
                foreach (var observableValue in StatisticsCollection[i].Values)
                {
                    ((ObservableValue)observableValue).Value = chartDataCollection[i].Value;
                }
            }
        }

        /// <summary>
        /// The copy reuses the same ChartData list, so both instances share the slice objects, and
        /// UpdateChart on either changes the values that both expose. Each copy still gets its own
        /// SeriesCollection.
        /// </summary>
        public object Clone()
        {
            return new PieChartProperties(ChannelName, ChartDataCollection, IsOverall);
        }
    }
}
