/*
 * Turns the per-channel visitor reports returned by the StatisticProcessor into chart data. Each
 * channel gets one time-series chart and three pie charts (gender, age, emotion), and when there
 * are at least two channels an overall chart sits at index 0 of each collection. The constructor
 * builds every chart once. Later toggles of WithoutExclusion or IsUniqueOnly re-run the processor
 * and refresh the affected charts in place, finding each one by channel name, so the four camera
 * collections must stay parallel in count and order. CSV export merges the current reports per
 * time interval, and image export renders clones of the charts into one reused printable view.
 * Both export commands depend on a static security tag whose change event is subscribed in the
 * constructor and released in CloseAsync.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Catel.Collections;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.Client.ViewModels;
using TelreRex.Client.Visitors.Helpers;
using TelreRex.Reports.PeopleCounter.ViewModels;
using TelreRex.Reports.Visitors.Helpers;
using TelreRex.Reports.Visitors.Views;
using VisitorsChannelReport = TelreRex.Client.SDK.Reports.VisitorsChannelReport;
// ReSharper disable SpecifyStringComparison
// ReSharper disable SpecifyACultureInStringComparison

namespace TelreRex.Reports.Visitors.ViewModels;

public class ReportChartsViewModel : ViewModelBase
{
    public static readonly PropertyData ChannelsProperty = RegisterProperty<ReportChartsViewModel, ObservableCollection<IServerChannel>>(x => x.Channels);
    public static readonly PropertyData OverallGenderStatsProperty = RegisterProperty<ReportChartsViewModel, PieChartProperties>(x => x.OverallGenderStats);
    public static readonly PropertyData OverallGeneralStatsProperty = RegisterProperty<ReportChartsViewModel, GeneralChartProperties>(x => x.OverallGeneralStats);
    public static readonly PropertyData OverallAgeStatsProperty = RegisterProperty<ReportChartsViewModel, PieChartProperties>(x => x.OverallAgeStats);
    public static readonly PropertyData OverallEmotionStatsProperty = RegisterProperty<ReportChartsViewModel, PieChartProperties>(x => x.OverallEmotionStats);

    public static readonly PropertyData IntervalProperty = RegisterProperty<ReportChartsViewModel, TimeSpan>(x => x.Interval);
    public static readonly PropertyData SelectedChartIndexProperty = RegisterProperty<ReportChartsViewModel, int>(x => x.SelectedChartIndex);
    public static readonly PropertyData IsUniqueOnlyProperty = RegisterProperty<ReportChartsViewModel, bool>(x => x.IsUniqueOnly);

    /// <summary>
    /// Registered with a default of true, so the first BuildStatistics call already asks the
    /// processor for the without-exclusion variant.
    /// </summary>
    public static readonly PropertyData WithoutExclusionProperty = RegisterProperty<ReportChartsViewModel, bool>(x => x.WithoutExclusion, true);

    public static readonly PropertyData CameraGeneralStatsProperty = RegisterProperty<ReportChartsViewModel, ObservableCollection<GeneralChartProperties>>(x => x.CameraGeneralStats);
    public static readonly PropertyData CameraGenderStatsProperty = RegisterProperty<ReportChartsViewModel, ObservableCollection<PieChartProperties>>(x => x.CameraGenderStats);
    public static readonly PropertyData CameraAgeStatsProperty = RegisterProperty<ReportChartsViewModel, ObservableCollection<PieChartProperties>>(x => x.CameraAgeStats);
    public static readonly PropertyData CameraEmotionStatsProperty = RegisterProperty<ReportChartsViewModel, ObservableCollection<PieChartProperties>>(x => x.CameraEmotionStats);

    public static readonly PropertyData IsEmptyGenderProperty = RegisterProperty<ReportChartsViewModel, bool>(x => x.IsEmptyGender);
    public static readonly PropertyData IsEmptyAgeProperty = RegisterProperty<ReportChartsViewModel, bool>(x => x.IsEmptyAge);
    public static readonly PropertyData IsEmptyEmotionProperty = RegisterProperty<ReportChartsViewModel, bool>(x => x.IsEmptyEmotion);

    public static readonly PropertyData IsFullscreenProperty = RegisterProperty<ReportChartsViewModel, bool>(x => x.IsFullscreen);

    public bool IsFullscreen
    {
        get { return GetValue<bool>(IsFullscreenProperty); }
        set { SetValue(IsFullscreenProperty, value); }
    }

    public bool IsEmptyGender
    {
        get { return GetValue<bool>(IsEmptyGenderProperty); }
        private set { SetValue(IsEmptyGenderProperty, value); }
    }

    public bool IsEmptyAge
    {
        get { return GetValue<bool>(IsEmptyAgeProperty); }
        private set { SetValue(IsEmptyAgeProperty, value); }
    }

    public bool IsEmptyEmotion
    {
        get { return GetValue<bool>(IsEmptyEmotionProperty); }
        private set { SetValue(IsEmptyEmotionProperty, value); }
    }

    public int SelectedChartIndex
    {
        get { return GetValue<int>(SelectedChartIndexProperty); }
        set { SetValue(SelectedChartIndexProperty, value); }
    }

    public ObservableCollection<IServerChannel> Channels
    {
        get { return GetValue<ObservableCollection<IServerChannel>>(ChannelsProperty); }
        private set { SetValue(ChannelsProperty, value); }
    }

    public PieChartProperties OverallEmotionStats
    {
        get { return GetValue<PieChartProperties>(OverallEmotionStatsProperty); }
        set { SetValue(OverallEmotionStatsProperty, value); }
    }

    public PieChartProperties OverallGenderStats
    {
        get { return GetValue<PieChartProperties>(OverallGenderStatsProperty); }
        set { SetValue(OverallGenderStatsProperty, value); }
    }

    public PieChartProperties OverallAgeStats
    {
        get { return GetValue<PieChartProperties>(OverallAgeStatsProperty); }
        set { SetValue(OverallAgeStatsProperty, value); }
    }

    public GeneralChartProperties OverallGeneralStats
    {
        get { return GetValue<GeneralChartProperties>(OverallGeneralStatsProperty); }
        set { SetValue(OverallGeneralStatsProperty, value); }
    }

    /// <summary>
    /// Выбор периода. Сейчас не используется.
    /// </summary>
    private TimeSpan Interval
    {
        get { return GetValue<TimeSpan>(IntervalProperty); }
        set { SetValue(IntervalProperty, value); }
    }

    private StatisticProcessor StatisticProcessor { get; }
    private ExportReportService ExportReportService { get; }
    private IAppOptions AppOptions { get; }
    private PrintableReportChartsView PrintView { get; }

    /// <summary>
    /// Set only in BuildStatistics: true when any channel report is flagged as an estimate. Later
    /// re-processing on a toggle does not touch it.
    /// </summary>
    public bool IsEstimate { get; private set; }

    /// <summary>
    /// Только уникальные
    /// </summary>
    public bool IsUniqueOnly
    {
        get { return GetValue<bool>(IsUniqueOnlyProperty); }
        set { SetValue(IsUniqueOnlyProperty, value); }
    }

    public bool WithoutExclusion
    {
        get { return GetValue<bool>(WithoutExclusionProperty); }
        set { SetValue(WithoutExclusionProperty, value); }
    }

    public ObservableCollection<GeneralChartProperties> CameraGeneralStats
    {
        get { return GetValue<ObservableCollection<GeneralChartProperties>>(CameraGeneralStatsProperty); }
        set { SetValue(CameraGeneralStatsProperty, value); }
    }

    public ObservableCollection<PieChartProperties> CameraGenderStats
    {
        get { return GetValue<ObservableCollection<PieChartProperties>>(CameraGenderStatsProperty); }
        private set { SetValue(CameraGenderStatsProperty, value); }
    }

    public ObservableCollection<PieChartProperties> CameraAgeStats
    {
        get { return GetValue<ObservableCollection<PieChartProperties>>(CameraAgeStatsProperty); }
        private set { SetValue(CameraAgeStatsProperty, value); }
    }

    public ObservableCollection<PieChartProperties> CameraEmotionStats
    {
        get { return GetValue<ObservableCollection<PieChartProperties>>(CameraEmotionStatsProperty); }
        private set { SetValue(CameraEmotionStatsProperty, value); }
    }

    public bool IsEnabledExport
    {
        // Reads only the first export command, and gives false when the list is empty. Being
        // computed, it raises no change of its own; ExportCommandTagOnCanExecuteChanged raises it
        // by name.
        get { return ExportReportCommands.FirstOrDefault()?.CanExecute() ?? false; }
    }

    public ObservableCollection<NamingCommand> ExportReportCommands { get; }

    /// <summary>
    /// These three arrays are passed unchanged to every StatisticProcessor.Process call, on the
    /// initial build and on each toggle.
    /// </summary>
    private AgeRange[] AgeRanges { get; }
    private Emotion[] Emotions { get; }
    private Gender[] Genders { get; }
    /// <summary>
    /// Replaced on each toggle by ProcessStatistics. The chart items are not rebuilt; they are
    /// found by the Channel.Name of each report in this list.
    /// </summary>
    private IReadOnlyList<VisitorsChannelReport> Statistics { get; set; }

    /// <summary>
    /// Builds the charts of one report reply at once; the export commands follow the export right.
    /// </summary>
    public ReportChartsViewModel(StatisticProcessor statisticProcessor, ExportReportService exportReportService, IAppOptions appOptions,
        AgeRange[] ageRanges, Gender[] genders, Emotion[] emotions)
    {
        StatisticProcessor = statisticProcessor ?? throw new ArgumentNullException(nameof(statisticProcessor));
        ExportReportService = exportReportService ?? throw new ArgumentNullException(nameof(exportReportService));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
        AgeRanges = ageRanges;
        Genders = genders;
        Emotions = emotions;
        // Created once and kept for the life of the view model. Each image export only swaps its
        // DataContext.
        PrintView = new PrintableReportChartsView();
        // The four collections must exist before BuildStatistics runs on the last constructor
        // line, because that method adds to them.
        CameraGeneralStats = new ObservableCollection<GeneralChartProperties>();
        CameraGenderStats = new ObservableCollection<PieChartProperties>();
        CameraAgeStats = new ObservableCollection<PieChartProperties>();
        CameraEmotionStats = new ObservableCollection<PieChartProperties>();
        // Both commands share the same security tag, so a change of that tag re-evaluates both of
        // them together.
        ExportReportCommands = new ObservableCollection<NamingCommand>
        {
            new(ExportReportCsv, null, SecurityCommandsTags.ExportVideoCommandTag) { Name = "CSV" },
            new(ExportReportImage, null, SecurityCommandsTags.ExportVideoCommandTag) { Name = "Изображение" },
        };
        // The tag is static and its event holds this instance through the handler. CloseAsync
        // removes the handler, pairing with this line.
        SecurityCommandsTags.ExportVideoCommandTag.CanExecuteChanged += ExportCommandTagOnCanExecuteChanged;
        // Runs last, after the processor, option arrays and collections are in place.
        BuildStatistics();
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        // The base call comes first so that the property change is stored and announced before the
        // charts are rebuilt from it.
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(WithoutExclusion))
        {
            // WithoutExclusion only refreshes the time-series charts and their Y ceilings; the pie
            // charts keep their current data on this path.
            ProcessStatistics();
            UpdateGeneralCharts();
            UpdateMaxYForAll();
        }
        else if (e.PropertyName == nameof(IsUniqueOnly))
        {
            // IsUniqueOnly only refreshes the gender, age and emotion pies; the time-series charts
            // keep their current data on this path.
            ProcessStatistics();
            UpdateGenderAndAgeCharts();
        }
    }

    private void BuildStatistics()
    {
        // Uses the current IsUniqueOnly and WithoutExclusion values, so the first build reflects
        // their defaults (false and true).
        var stats = StatisticProcessor.Process(Emotions, Genders, AgeRanges, IsUniqueOnly, WithoutExclusion);
        Statistics = stats;
        IsEstimate = Statistics.Any(x => x.IsEstimate);

        // Channels are listed in the same order as the reports, which is also the order the chart
        // items are added below.
        Channels = new ObservableCollection<IServerChannel>(Statistics.Select(rc => rc.Channel).ToList());

        AddServerAnalyticsVisitors(Statistics);

        // Runs before any overall item exists, so it only sets the per-camera ceilings. An overall
        // chart added afterwards keeps the ceiling it was constructed with.
        UpdateMaxYForAll();

        // Each flag is true when every per-camera pie is empty or when there are no channels at
        // all. It is computed before the overall pie is inserted.
        IsEmptyGender = CameraGenderStats.All(x => x.IsEmpty) || CameraGenderStats.Count == 0;
        IsEmptyAge = CameraAgeStats.All(x => x.IsEmpty) || CameraAgeStats.Count == 0;
        IsEmptyEmotion = CameraEmotionStats.All(x => x.IsEmpty) || CameraEmotionStats.Count == 0;

        // With one channel an overall chart would only repeat it, so none is made. The Overall*
        // properties then stay unset, and every later FirstOrDefault(IsOverall) lookup returns
        // null.
        if (Statistics.Count > 1)
        {
            OverallGeneralStats = BuildOverallGeneralStats(CameraGeneralStats);
            OverallGenderStats = BuildOverallStats(CameraGenderStats);
            OverallAgeStats = BuildOverallStats(CameraAgeStats);
            OverallEmotionStats = BuildOverallStats(CameraEmotionStats);
            // The overall item goes in at index 0 of all four collections, so index i refers to
            // the same chart slot in each. For example, three channels give four items per
            // collection, with channel k at index k+1.
            CameraGenderStats.Insert(0, OverallGenderStats);
            CameraGeneralStats.Insert(0, OverallGeneralStats);
            CameraAgeStats.Insert(0, OverallAgeStats);
            CameraEmotionStats.Insert(0, OverallEmotionStats);
        }
    }

    private void UpdateMaxYForAll()
    {
        // Per-camera charts share one Y ceiling, the highest camera peak, so their bars compare
        // visually; the overall chart keeps its own peak. Both get 8% headroom, e.g. a peak of 50
        // gives a ceiling of 54. With no non-overall general chart the shared ceiling is 0 and
        // nothing is changed. It also multiplies whatever ChartMaxY holds now, so each call
        // raises the overall ceiling again unless its UpdateChart recomputed it first.
        var maxY = CameraGeneralStats.Where(x => !x.IsOverall).Select(x => x.ChartMaxY).DefaultIfEmpty().Max();
        CameraGeneralStats.Where(x => !x.IsOverall).ForEach(x => x.ChartMaxY = maxY * 1.08);
        CameraGeneralStats.Where(x => x.IsOverall).ForEach(x => x.ChartMaxY = x.ChartMaxY * 1.08);
    }

    private void AddServerAnalyticsVisitors(IEnumerable<VisitorsChannelReport> visitorsChannelList)
    {
        // Adds exactly one item per report to each of the four collections, named by the channel
        // and marked non-overall. This keeps the collections parallel for the index-based copying
        // in CreatePrintableReportChartsViewModel.
        foreach (var report in visitorsChannelList)
        {
            var genderStats = ExtractGenderStats(report.Result);
            var genderStatItem = new PieChartProperties(report.Channel.Name, genderStats, false);
            CameraGenderStats.Add(genderStatItem);

            var ageStats = ExtractAgeStats(report.Result);
            var ageStatItem = new PieChartProperties(report.Channel.Name, ageStats, false);
            CameraAgeStats.Add(ageStatItem);

            var emotionStats = ExtractEmotionStats(report.Result);
            var emotionStatItem = new PieChartProperties(report.Channel.Name, emotionStats, false);
            CameraEmotionStats.Add(emotionStatItem);

            var generalStatItem = new GeneralChartProperties(report.Channel.Name, report.Result, false);
            CameraGeneralStats.Add(generalStatItem);
        }
    }

    private void UpdateGenderAndAgeCharts()
    {
        // Requires every channel in the new Statistics to already have items from BuildStatistics;
        // First throws InvalidOperationException otherwise. If two channels share a name, every
        // update goes to the first item with that name.
        foreach (var report in Statistics)
        {
            var genderStats = ExtractGenderStats(report.Result);
            CameraGenderStats.First(x => x.ChannelName == report.Channel.Name).UpdateChart(genderStats);

            var ageStats = ExtractAgeStats(report.Result);
            CameraAgeStats.First(x => x.ChannelName == report.Channel.Name).UpdateChart(ageStats);

            var emotionStats = ExtractEmotionStats(report.Result);
            CameraEmotionStats.First(x => x.ChannelName == report.Channel.Name).UpdateChart(emotionStats);
        }

        // The flags are recomputed after the per-camera updates and before the overall pies are
        // refreshed, so they reflect camera data only.
        IsEmptyGender = CameraGenderStats.All(x => x.IsEmpty) || CameraGenderStats.Count == 0;
        IsEmptyAge = CameraAgeStats.All(x => x.IsEmpty) || CameraAgeStats.Count == 0;
        IsEmptyEmotion = CameraEmotionStats.All(x => x.IsEmpty) || CameraEmotionStats.Count == 0;

        // The overall pie exists only after a multi-channel build. A fresh merged pie is computed
        // from the updated camera items, and its data is copied into the existing instance so
        // anything bound to that instance sees the change.
        var genderOverall = CameraGenderStats.FirstOrDefault(x => x.IsOverall);
        if (genderOverall != null)
        {
            var overall = BuildOverallStats(CameraGenderStats);
            genderOverall.UpdateChart(overall.ChartDataCollection);
        }

        var ageOverall = CameraAgeStats.FirstOrDefault(x => x.IsOverall);
        if (ageOverall != null)
        {
            var overall = BuildOverallStats(CameraAgeStats);
            ageOverall.UpdateChart(overall.ChartDataCollection);
        }

        var emotionOverall = CameraEmotionStats.FirstOrDefault(x => x.IsOverall);
        if (emotionOverall != null)
        {
            var overall = BuildOverallStats(CameraEmotionStats);
            emotionOverall.UpdateChart(overall.ChartDataCollection);
        }
    }

    private void UpdateGeneralCharts()
    {
        foreach (var report in Statistics)
        {
            // Same name-based lookup as in UpdateGenderAndAgeCharts: a channel without an item
            // from BuildStatistics makes First throw.
            CameraGeneralStats.First(x => x.ChannelName == report.Channel.Name).UpdateChart(report.Result);
        }

        // The overall series is rebuilt from the refreshed camera series, then copied into the
        // existing overall instance rather than replacing it in the collection.
        var generalOverall = CameraGeneralStats.FirstOrDefault(x => x.IsOverall);
        if (generalOverall != null)
        {
            var overall = BuildOverallGeneralStats(CameraGeneralStats);
            generalOverall.UpdateChart(overall.Statistics);
        }
        UpdateMaxYForAll();
    }

    private void ProcessStatistics()
    {
        var receivedStatistics = StatisticProcessor.Process(Emotions, Genders, AgeRanges, IsUniqueOnly, WithoutExclusion);
        // The null check happens before the assignment, so a null result throws and leaves the
        // previous Statistics in place.
        Statistics = receivedStatistics ?? throw new ArgumentNullException(nameof(receivedStatistics));
    }

    private static IReadOnlyList<ChartData> ExtractAgeStats(IReadOnlyList<StatsPerInterval> stats)
    {
        // If any interval lacks an age dictionary, the channel gets no age slices at all, even
        // when other intervals carry data. An empty stats list passes this check and also yields
        // an empty result.
        if (stats.Any(x => x.AgesDictionary == null)) return Array.Empty<ChartData>().ToList();

        var statsAgeClear = new List<ChartData>();
        var ageDictionary = new Dictionary<AgeRange, int>();

        // Объединить статистику из всех интервалов
        foreach (var item in stats.SelectMany(item => item.AgesDictionary))
        {
            if (!ageDictionary.ContainsKey(item.Key))
            {
                ageDictionary.Add(item.Key, item.Value);
            }
            else
            {
                ageDictionary[item.Key] += item.Value;
            }
        }

        // Colours are assigned in the order the dictionary enumerates its keys and wrap around the
        // palette by modulo, so a fifth key with a four-colour palette reuses the first colour.
        var colorIndex = 0;

        // Counts for the same age range are summed over all intervals. For example, intervals
        // {A:2, B:1} and {A:3} give A:5 and B:1, with a sum of 6.
        var sum = ageDictionary.Values.Sum();
        foreach (var data in ageDictionary)
        {
            var name = NamingHelpers.GetFriendlyName(data.Key);

            var color = ChartPalette.AgeColors[colorIndex++ % ChartPalette.AgeColors.Count];
            // Float division gives the share in percent: 5 / 6 * 100 is about 83.3. If every count
            // is zero, 0f / 0 gives NaN instead of throwing.
            var relativeValue = (float)data.Value / sum * 100;
            var pie = new ChartData(name, data.Value, relativeValue, new SolidColorBrush(color));
            statsAgeClear.Add(pie);
        }

        return statsAgeClear;
    }

    private static IReadOnlyList<ChartData> ExtractEmotionStats(IReadOnlyList<StatsPerInterval> stats)
    {
        // Same all-or-nothing rule as for ages: a single interval without an emotion dictionary
        // empties the whole emotion pie for that channel.
        if (stats.Any(x => x.EmotionsDictionary == null)) return Array.Empty<ChartData>().ToList();

        var statsEmotionClear = new List<ChartData>();
        var emotionDictionary = new Dictionary<Emotion, int>();

        // Объединить статистику из всех интервалов
        foreach (var item in stats.SelectMany(item => item.EmotionsDictionary))
        {
            if (!emotionDictionary.ContainsKey(item.Key))
            {
                emotionDictionary.Add(item.Key, item.Value);
            }
            else
            {
                emotionDictionary[item.Key] += item.Value;
            }
        }

        var colorIndex = 0;

        // Summing, colour cycling and percentages work as in ExtractAgeStats, using the emotion
        // palette and the face-estimation friendly names.
        var sum = emotionDictionary.Values.Sum();
        foreach (var data in emotionDictionary)
        {
            var name = FaceEstimationViewModel.GetFriendlyName(data.Key);

            var color = ChartPalette.EmotionColors[colorIndex++ % ChartPalette.EmotionColors.Count];
            var relativeValue = (float)data.Value / sum * 100;
            var pie = new ChartData(name, data.Value, relativeValue, new SolidColorBrush(color));
            statsEmotionClear.Add(pie);
        }

        return statsEmotionClear;
    }

    private static IReadOnlyList<ChartData> ExtractGenderStats(IReadOnlyList<StatsPerInterval> stats)
    {
        // Same all-or-nothing rule for genders: a single interval without a gender dictionary
        // gives this channel an empty gender pie.
        if (stats.Any(x => x.GendersDictionary == null)) return Array.Empty<ChartData>().ToList();

        var statsGenderClear = new List<ChartData>();
        var genderDictionary = new Dictionary<Gender, int>();

        // Объединить статистику из всех интервалов
        foreach (var item in stats.SelectMany(item => item.GendersDictionary))
        {
            if (!genderDictionary.ContainsKey(item.Key))
            {
                genderDictionary.Add(item.Key, item.Value);
            }
            else
            {
                genderDictionary[item.Key] += item.Value;
            }
        }

        var colorIndex = 0;

        var sum = genderDictionary.Values.Sum();
        foreach (var data in genderDictionary)
        {
            var name = FaceEstimationViewModel.GetFriendlyName(data.Key);

            var color = ChartPalette.GenderColors[colorIndex++ % ChartPalette.GenderColors.Count];
            // As in ExtractAgeStats, each slice's percent is its count over the channel total.
            // Male 3 and Female 1 give 75 and 25, and all-zero counts give NaN.
            var relativeValue = (float)data.Value / sum * 100;
            var pie = new ChartData(name, data.Value, relativeValue, new SolidColorBrush(color));
            statsGenderClear.Add(pie);
        }

        return statsGenderClear;
    }

    private PieChartProperties BuildOverallStats(IEnumerable<PieChartProperties> pieChartProperties)
    {
        // Starts empty and is filled with new ChartData objects, so summing into them never
        // changes the slices owned by the camera charts.
        var merged = Array.Empty<ChartData>().ToList();

        // Existing overall items are skipped, so rebuilding while the overall pie is still in the
        // collection does not count its totals twice.
        foreach (var pieChartProp in pieChartProperties.Where(x => !x.IsOverall))
        {
            MergeChartDataCollection(merged, pieChartProp.ChartDataCollection);
        }

        // The result is marked as overall (true). That flag is what later lookups and
        // UpdateMaxYForAll use to tell it apart from camera charts.
        return new PieChartProperties("Общая статистика", merged, true);
    }

    private static GeneralChartProperties BuildOverallGeneralStats(IEnumerable<GeneralChartProperties> cameraGeneralStats)
    {
        var merged = new List<StatsPerInterval>();

        // Only camera series are merged, for the same reason as in BuildOverallStats.
        foreach (var pieChartProp in cameraGeneralStats.Where(x => !x.IsOverall))
        {
            MergeLists(merged, pieChartProp.Statistics);
        }

        // The merged intervals become the overall series. UpdateGeneralCharts copies only its
        // Statistics into the existing overall item.
        return new GeneralChartProperties("Общая статистика", merged, true);
    }

    private void MergeChartDataCollection(ICollection<ChartData> merged, IReadOnlyList<ChartData> add)
    {
        if (merged == null) throw new ArgumentNullException(nameof(merged));
        if (add == null) throw new ArgumentNullException(nameof(add));

        foreach (var item in add)
        {
            // Slices are matched by Title, so the same label from different cameras is summed. The
            // colour kept is the one from the first camera that had that title.
            var exMerged = merged.FirstOrDefault(x => x.Title == item.Title);
            if (exMerged != null)
            {
                exMerged.Value += item.Value;
            }
            else
            {
                // The percent starts at 0 because it is filled in by the loop below once all
                // values from this camera have been added.
                merged.Add(new ChartData(item.Title, item.Value, 0, item.Fill));
            }
        }

        // Percents are recomputed against the new total after each camera is merged. For example,
        // camera 1 with Male 4 and Female 6, plus camera 2 with Male 10, ends with Male 14 and
        // Female 6 out of 20.
        foreach (var mergedItem in merged)
        {
            mergedItem.ComputePercent(merged.Sum(x => x.Value));
        }
    }

    private static void MergeLists(ICollection<StatsPerInterval> merged, IReadOnlyCollection<StatsPerInterval> m)
    {
        // Entries are matched by Time. A new time is appended and an existing one is summed into,
        // so the merged list keeps the order in which times first appear.
        foreach (var item in m)
        {
            // For example, camera 1 at time T with unique 3 and total 5, plus camera 2 at T with
            // unique 2 and total 4, leave one entry at T with 5 and 9.
            var exMerged = merged.FirstOrDefault(x => x.Time == item.Time);
            if (exMerged != null)
            {
                exMerged.UniqueCount += m.Where(x => x.Time == item.Time).Select(x => x.UniqueCount).First();
                exMerged.TotalCount += m.Where(x => x.Time == item.Time).Select(x => x.TotalCount).First();
                // Breakdown keys are summed only when both the merged entry and the incoming one
                // carry that dictionary, and only over keys the merged entry already has. Keys
                // only the incoming entry has are not added.
                foreach (var key in item.AgesDictionary == null || exMerged.AgesDictionary == null ? new List<AgeRange>() : exMerged.AgesDictionary.Keys.ToList())
                {
                    exMerged.AgesDictionary[key] += m.Where(x => x.Time == item.Time).Select(x => x.AgesDictionary[key]).First();
                }
                foreach (var key in item.EmotionsDictionary == null || exMerged.EmotionsDictionary == null ? new List<Emotion>() : exMerged.EmotionsDictionary.Keys.ToList())
                {
                    exMerged.EmotionsDictionary[key] += m.Where(x => x.Time == item.Time).Select(x => x.EmotionsDictionary[key]).First();
                }
                foreach (var key in item.GendersDictionary == null || exMerged.GendersDictionary == null ? new List<Gender>() : exMerged.GendersDictionary.Keys.ToList())
                {
                    exMerged.GendersDictionary[key] += m.Where(x => x.Time == item.Time).Select(x => x.GendersDictionary[key]).First();
                }
            }
            else
            {
                // The dictionaries are copied into new instances. Later cameras' counts are then
                // added to these copies, not to the first camera's own data behind its chart.
                merged.Add(new StatsPerInterval
                {
                    Time = item.Time,
                    UniqueCount = item.UniqueCount,
                    TotalCount = item.TotalCount,
                    GendersDictionary = item.GendersDictionary == null ? null : new Dictionary<Gender, int>(item.GendersDictionary),
                    AgesDictionary = item.AgesDictionary == null ? null : new Dictionary<AgeRange, int>(item.AgesDictionary),
                    EmotionsDictionary = item.EmotionsDictionary == null ? null : new Dictionary<Emotion, int>(item.EmotionsDictionary)
                });
            }
        }
    }

    private void ExportReportCsv()
    {
        var reportProperties = new CsvReportProperties(TelreRex.Client.Localization.Global.Language.UniqueVisitorsReport);
        // The merge starts from a new list built from the current Statistics, so the CSV reflects
        // the latest toggles and does not depend on the chart objects.
        var list = new List<StatsPerInterval>();
        foreach (var report in Statistics)
        {
            MergeLists(list, report.Result);
        }

        // The exporter receives both the per-channel reports and the combined per-interval list.
        var csvExport = new UniquePeopleCsvExport(Statistics, list);
        ExportReportService.SaveReport(reportProperties, csvExport);
    }

    private void ExportReportImage()
    {
        try
        {
            // The file format name comes from the application options at the time of each export.
            var reportProperties = new ImageReportProperties(TelreRex.Client.Localization.Global.Language.UniqueVisitorsReport, AppOptions.FileFormat.Name);
            var pngExport = new PeopleCounterPngExport(PrintView);
            // The reused print view gets a new snapshot as its DataContext before SaveReport
            // renders it through the exporter created just above.
            PrintView.DataContext = CreatePrintableReportChartsViewModel();

            ExportReportService.SaveReport(reportProperties, pngExport);
        }
        catch (Exception ex)
        {
            // Any failure while preparing or saving the image is shown to the user as its message
            // text and not rethrown.
            MessageBox.Show(ex.Message);
        }
    }

    private PrintableReportChartsViewModel CreatePrintableReportChartsViewModel()
    {
        var printableChannelStats = new ObservableCollection<ChannelProperties>();
        // The loop is driven by the general-chart count and indexes the other three collections
        // with the same i. It relies on the parallel layout built in BuildStatistics, including
        // the overall item at index 0.
        var count = CameraGeneralStats.Count;
        for (var i = 0; i < count; i++)
        {
            // Clone results are passed instead of the live items, so the printable model does not
            // hold the on-screen chart instances.
            var channelProp = new ChannelProperties()
            {
                ChannelName = CameraGeneralStats[i].ChannelName,
                GeneralChartProperties = (GeneralChartProperties)CameraGeneralStats[i].Clone(),
                AgeChartProperties = (PieChartProperties)CameraAgeStats[i].Clone(),
                GenderChartProperties = (PieChartProperties)CameraGenderStats[i].Clone(),
                EmotionChartProperties = (PieChartProperties)CameraEmotionStats[i].Clone()
            };
            printableChannelStats.Add(channelProp);
        }

        return new PrintableReportChartsViewModel("Статистика по уникальным посетителям", printableChannelStats);
    }

    private void ExportCommandTagOnCanExecuteChanged(object o, EventArgs eventArgs)
    {
        // Each command re-queries its CanExecute so that bound menu items update when the export
        // right changes.
        ExportReportCommands.ForEach(r => r.RaiseCanExecuteChanged());
        // IsEnabledExport only reads the first command's CanExecute, so it must be announced by
        // name here after the commands have been refreshed.
        base.RaisePropertyChanged(nameof(IsEnabledExport));
    }

    protected override Task CloseAsync()
    {
        // Detaches from the static tag before the base close, ending the subscription made in the
        // constructor.
        SecurityCommandsTags.ExportVideoCommandTag.CanExecuteChanged -= ExportCommandTagOnCanExecuteChanged;
        return base.CloseAsync();
    }
}
