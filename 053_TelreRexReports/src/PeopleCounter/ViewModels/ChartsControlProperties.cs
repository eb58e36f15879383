/*
 * Builds the chart data for one camera's people-count statistics. The constructor keeps the entry
 * and exit counts per time slot and derives axis labels from the slot timestamps. It then calls
 * FillStatistics for entries and then for exits, and each call appends series to one shared
 * SeriesCollection. StatisticsCollectionZeros ends up true only when neither dictionary holds a
 * nonzero count. Property setters go through SetProperty so bound views are notified.
 */
using System;
using System.Windows.Input;
using Catel.IoC;
using Catel.MVVM;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using TelreRex.Client.SDK;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Media;
using System.Collections.Generic;

namespace TelreRex.Reports.PeopleCounter.ViewModels
{
    public class ChartsControlProperties : NotifyObject
    {
        private readonly bool _isNeedLineSeries;

        private bool _isSelected;

        private SeriesCollection _statisticsCollection;
        private bool _statisticsCollectionZeros;

        public Dictionary<DateTime, int> InputTimeStatistics { get; }
        public Dictionary<DateTime, int> OutputTimeStatistics { get; }

        public List<string> Labels { get; }

        public string CameraTitle { get; }

        public bool IsEntrance { get; }

        /// <summary>
        /// Sums every slot count, so {3, 0, 5} gives 8; a null dictionary yields 0.
        /// </summary>
        public int TotalInputs => InputTimeStatistics?.Values.Sum() ?? 0;
        public int TotalOutputs => OutputTimeStatistics?.Values.Sum() ?? 0;

        public SeriesCollection StatisticsCollection
        {
            get => _statisticsCollection;
            private set => SetProperty(ref _statisticsCollection, value);
        }

        public bool StatisticsCollectionZeros
        {
            get => _statisticsCollectionZeros;
            private set => SetProperty(ref _statisticsCollectionZeros, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public ChartsControlProperties(bool isEntrance,string cameraTitle, Dictionary<DateTime, int> inputTimeStatistics, Dictionary<DateTime, int> outputTimeStatistics, bool isNeedLineSeries, TimeSpan interval)
        {
            InputTimeStatistics = inputTimeStatistics;
            OutputTimeStatistics = outputTimeStatistics;
            _isNeedLineSeries = isNeedLineSeries;
            IsEntrance = isEntrance;
            // Written to the field directly, so this starting value raises no change notification.
            _isSelected = true;
            CameraTitle = cameraTitle;
            // Labels come from the input keys, or the output keys when there are no inputs, so the axis
            // lines up with the output columns only when both dictionaries hold the same slots in the same order.
            Labels = CreateLabels(inputTimeStatistics.Any() ? inputTimeStatistics : outputTimeStatistics, interval);

            // When only one direction has data, both calls use the camera title instead of the two
            // fixed direction titles.
            var isInputAndOutputView = inputTimeStatistics.Any() && outputTimeStatistics.Any();
            FillStatistics(inputTimeStatistics, isInputAndOutputView ? "Вход" : cameraTitle, Brushes.ForestGreen);
            FillStatistics(outputTimeStatistics, isInputAndOutputView ? "Выход" : cameraTitle, Brushes.DarkRed);
        }

        /// <summary>
        /// Daily labels depend on the slot count: under 15 gives dd.MM.yyyy, 15 to 19 gives
        /// dd.MM.yy, and 20 or more gives dd.MM. Thirty days would show "05.03". The checks read
        /// only the Days and Hours components, so a 25-hour interval counts as daily. Any other
        /// interval adds no labels.
        /// </summary>
        private static List<string> CreateLabels(Dictionary<DateTime, int> inputTimeStatistics, TimeSpan interval)
        {
            int dictionaryCount = inputTimeStatistics.Count;
            List<string> labels = new(dictionaryCount);

            foreach (var timeStatistic in inputTimeStatistics)
            {
                var label = timeStatistic.Key;
                if (interval.Days == 1)
                {
                    if (dictionaryCount >= 15)
                    {
                        labels.Add(dictionaryCount < 20 ? $"{label:dd.MM.yy}" : $"{label:dd.MM}");
                    }
                    else
                    {
                        labels.Add($"{label:dd.MM.yyyy}");
                    }
                }
                else if (interval.Hours == 1)
                {
                    var hour = timeStatistic.Key.Hour;
                    // Zero-pads single digits, so hour 7 becomes "07:00".
                    var hourLabel = hour < 10 ? "0" + hour : hour.ToString();
                    labels.Add(hourLabel + ":00");
                }
            }

            return labels;
        }

        private void FillStatistics(Dictionary<DateTime, int> timeStatistics, string title, Brush seriesBrush)
        {
            // Each call combines this flag with the previous one, so after construction it reflects
            // both the entry and the exit statistics.
            StatisticsCollectionZeros = (StatisticsCollection == null || StatisticsCollectionZeros) && timeStatistics.All(x => x.Value == 0);
            // Created on the first call and reused by the second, so both directions end up in one
            // collection.
            StatisticsCollection ??= [];

            // LabelPoint hides the label for values below 1, so zero columns show no number.
            var columnSeries = new ColumnSeries
            {
                    MaxColumnWidth = 20,
                    Foreground = Brushes.White,
                    Values = new ChartValues<int>(),
                    Title = title,
                    DataLabels = true,
                    LabelPoint = point => point.Y < 1 ? string.Empty : point.Instance.ToString(),
                    Fill = seriesBrush
            };
            // Receives the same values as the column series and is drawn over it as an untitled
            // trend line.
            var lineSeries = new LineSeries
            {
                Values = new ChartValues<int>(),
                Title = null,
                Stroke = Brushes.RoyalBlue,
                Fill = Brushes.Transparent
            };
            // Values follow the dictionary's enumeration order, which is also the order
            // CreateLabels used for the axis.
            foreach (var timeStatistic in timeStatistics)
            {
                columnSeries.Values.Add(timeStatistic.Value);
                if (_isNeedLineSeries)
                {
                    lineSeries.Values.Add(timeStatistic.Value);
                }
            }

            // With line series enabled, the final order is entry column, entry line, exit column,
            // exit line.
            StatisticsCollection.Add(columnSeries);

            if (_isNeedLineSeries)
            {
                StatisticsCollection.Add(lineSeries);
            }
        }
    }
}
