/*
 * Holds the data for a printable people-counter report: a report name, one chart set per camera
 * and one overall set. Each chart set keeps a series collection with its labels and title, and
 * derives input and output totals by summing series values.
 */
using LiveCharts;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Catel.MVVM;

namespace TelreRex.Reports.PeopleCounter.ViewModels;

public class PrintableChartsControlProperties(SeriesCollection statisticsCollection, List<string> labels, string cameraTitle, bool isTotal)
{
    public SeriesCollection StatisticsCollection { get; } = statisticsCollection;

    public List<string> Labels { get; } = labels;

    public string CameraTitle { get; } = cameraTitle;

    public int TotalInputs { get; } = statisticsCollection[0]
        .Values.Cast<int>()
        .Sum();

    /// <summary>
    /// Inputs come from series 0. Outputs come from series 1 for the overall set and from series 2
    /// otherwise, so the collection needs at least two or three series, and every value must be a
    /// boxed int for the Cast to succeed.
    /// </summary>
    public int TotalOutputs { get; } = isTotal ? statisticsCollection[1]
        .Values.Cast<int>()
        .Sum() :
        statisticsCollection[2]
        .Values.Cast<int>()
        .Sum();

    public bool HasNoVisitors => TotalInputs + TotalOutputs == 0;
}

public class PrintableReportChartsViewModel : ViewModelBase
{
    public string ReportName { get; }

    public ObservableCollection<PrintableChartsControlProperties> CameraStats { get; }

    public PrintableChartsControlProperties OverallStats { get; }

    public PrintableReportChartsViewModel(string reportName, ObservableCollection<PrintableChartsControlProperties> cameraStats, PrintableChartsControlProperties overallStats)
    {
        ReportName = reportName;
        CameraStats = cameraStats;
        OverallStats = overallStats;
    }
}
