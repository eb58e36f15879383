using System.Collections.ObjectModel;
using System.Windows;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK.Reports;
using TelreRex.Reports.PeopleCounter.Views;

namespace TelreRex.Reports.PeopleCounter.ViewModels;

/// <summary>
/// The people-counter report's charts: entries and exits of each camera by time slot (with a line
/// over the columns) and, with more than one camera, of all of them together; exported as an image
/// of the printable charts.
/// </summary>
public class ReportChartsViewModel : ViewModelBase
{
    private ExportReportService ExportReportService { get; }

    private IAppOptions AppOptions { get; }

    public ObservableCollection<ChartsControlProperties> CameraStats { get; }

    public ChartsControlProperties OverallStats { get; }

    public ObservableCollection<NamingCommand> ExportReportCommands { get; }

    public ReportChartsViewModel(IReadOnlyList<PeopleCounterChannelReport> channelsCounters, TimeSpan interval,
        ExportReportService exportReportService, IAppOptions appOptions)
    {
        if (channelsCounters == null) throw new ArgumentNullException(nameof(channelsCounters));
        ExportReportService = exportReportService ?? throw new ArgumentNullException(nameof(exportReportService));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));

        // A channel can come back from several analyzers; its counts are added up per time slot.
        CameraStats = new ObservableCollection<ChartsControlProperties>(channelsCounters
            .GroupBy(x => x.Channel)
            .Select(g =>
            {
                var counts = g.SelectMany(x => x.Result).ToList();
                var inputs = Slots(counts, c => c.Ins);
                var outputs = Slots(counts, c => c.Outs);
                return new ChartsControlProperties(inputs.Values.Sum() > 0, g.Key.Name, inputs, outputs, true, interval);
            }));

        if (CameraStats.Count > 1)
        {
            OverallStats = new ChartsControlProperties(true, "Общая статистика",
                Sum(CameraStats.Select(x => x.InputTimeStatistics)),
                Sum(CameraStats.Select(x => x.OutputTimeStatistics)), false, interval);
        }

        ExportReportCommands = new ObservableCollection<NamingCommand>
        {
            new(ExportReportImage, null, SecurityCommandsTags.ExportReportCommandTag) { Name = "Изображение" }
        };
    }

    private static Dictionary<DateTime, int> Slots(IEnumerable<HourCount> counts, Func<InsOutsCounter, int> value)
    {
        return counts
            .GroupBy(x => x.Hour)
            .OrderBy(x => x.Key)
            .ToDictionary(x => x.Key, x => x.Sum(c => c.InsOuts is null ? 0 : value(c.InsOuts)));
    }

    private static Dictionary<DateTime, int> Sum(IEnumerable<Dictionary<DateTime, int>> slots)
    {
        return slots
            .SelectMany(x => x)
            .GroupBy(x => x.Key)
            .OrderBy(x => x.Key)
            .ToDictionary(x => x.Key, x => x.Sum(v => v.Value));
    }

    private void ExportReportImage()
    {
        try
        {
            var name = TelreRex.Client.Localization.Global.Language.PeopleCounterReport;
            var cameraStats = new ObservableCollection<PrintableChartsControlProperties>(CameraStats
                .Select(x => new PrintableChartsControlProperties(x.StatisticsCollection, x.Labels, x.CameraTitle, false)));
            var overall = OverallStats is null
                ? null
                : new PrintableChartsControlProperties(OverallStats.StatisticsCollection, OverallStats.Labels, OverallStats.CameraTitle, true);
            var view = new PrintableReportChartsView
            {
                DataContext = new PrintableReportChartsViewModel(name, cameraStats, overall)
            };
            ExportReportService.SaveReport(new ImageReportProperties(name, AppOptions.FileFormat.Name), new PeopleCounterPngExport(view));
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message);
        }
    }
}
