/*
 * Drives a people-counter report screen. The user builds a channel list through the channels view
 * model's connect and disconnect commands, by dragging single channels or whole folders, or with
 * the remove and clear commands. The user picks a date range directly or through week and month
 * presets, then starts a run. A run turns the range and channel list into a request and hands it
 * to a progress view model, which fetches per-channel event counters. The result is then wrapped
 * in a charts view model. Date range, interval and channel list are mapped onto the settings
 * service model, which is disposed when the screen closes.
 */
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Reports;
using TelreRex.Client.ViewModels;
using TelreRex.Reports.ViewModels;
using TelreRex.Reports.ViewModels.Base;
using TelreRex.UICommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelreRex.Reports.PeopleCounter.ViewModels;

public class CounterReportViewModel : BaseReportViewModel, GongSolutions.Wpf.DragDrop.IDropTarget
{
    public static readonly PropertyData DateRangeProperty = RegisterProperty<CounterReportViewModel, DateRange>(x => x.DateRange);

    /// <summary>
    /// Catel maps this to the same-named property of SaveSettingsService, so reads and writes go to
    /// that model. The presets and InitializeAsync overwrite it.
    /// </summary>
    [ViewModelToModel(nameof(SaveSettingsService))]
    public DateRange DateRange
    {
        get => GetValue<DateRange>(DateRangeProperty);
        set => SetValue(DateRangeProperty, value, true);
    }

    public static readonly PropertyData IntervalProperty = RegisterProperty<CounterReportViewModel, TimeSpan>(x => x.Interval);

    /// <summary>
    /// Not edited by the user here. StartReport overwrites it from GetInterval before every run,
    /// and that value is also mapped onto the settings model.
    /// </summary>
    [ViewModelToModel(nameof(SaveSettingsService))]
    public TimeSpan Interval
    {
        get => GetValue<TimeSpan>(IntervalProperty);
        set => SetValue(IntervalProperty, value, true);
    }

    public static readonly PropertyData ChannelsVmProperty = RegisterProperty<CounterReportViewModel, ChannelsViewModel>(x => x.ChannelsVm);

    public ChannelsViewModel ChannelsVm
    {
        get => GetValue<ChannelsViewModel>(ChannelsVmProperty);
        private set => SetValue(ChannelsVmProperty, value, true);
    }

    public static readonly PropertyData ChannelsProperty = RegisterProperty<CounterReportViewModel, ObservableCollection<ChannelForSearching>>(x => x.Channels);

    /// <summary>
    /// Has no setter, so the collection comes from the settings model through the mapping. Every
    /// add, remove and clear in this class edits it in place, and entries are kept unique by
    /// Marker.
    /// </summary>
    [ViewModelToModel(nameof(SaveSettingsService))]
    public ObservableCollection<ChannelForSearching> Channels => GetValue<ObservableCollection<ChannelForSearching>>(ChannelsProperty);

    public static readonly PropertyData ReportChartsVmProperty = RegisterProperty<CounterReportViewModel, ReportChartsViewModel>(x => x.ReportChartsVm);

    public ReportChartsViewModel ReportChartsVm
    {
        get => GetValue<ReportChartsViewModel>(ReportChartsVmProperty);
        private set => SetValue(ReportChartsVmProperty, value, true);
    }

    public static readonly PropertyData ReportPViewModelProperty = RegisterProperty<CounterReportViewModel, ReportProgressViewModel>(x => x.ProgressViewModel);

    public ReportProgressViewModel ProgressViewModel
    {
        get => GetValue<ReportProgressViewModel>(ReportPViewModelProperty);
        private set => SetValue(ReportPViewModelProperty, value, true);
    }

    public static readonly PropertyData SaveSettingsServiceProperty = RegisterProperty<CounterReportViewModel, ICounterReportSaveSettingsService>(x => x.SaveSettingsService);

    /// <summary>
    /// Catel model that the mapped properties read from and write to. It is set once in the
    /// constructor and disposed in CloseAsync.
    /// </summary>
    [Model]
    private ICounterReportSaveSettingsService SaveSettingsService
    {
        get => GetValue<ICounterReportSaveSettingsService>(SaveSettingsServiceProperty);
        set => SetValue(SaveSettingsServiceProperty, value, true);
    }

    public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<CounterReportViewModel, double>(x => x.DeviceListWidth);

    [ViewModelToModel("", "")]
    public double DeviceListWidth
    {
        get => GetValue<double>(DeviceListWidthProperty);
        set => SetValue(DeviceListWidthProperty, value, true);
    }

    public static readonly PropertyData SelectedChannelProperty = RegisterProperty<CounterReportViewModel, ChannelForSearching>(x => x.SelectedChannel);

    public ChannelForSearching SelectedChannel
    {
        get => GetValue<ChannelForSearching>(SelectedChannelProperty);
        set => SetValue(SelectedChannelProperty, value, true);
    }

    public Command StartCommand { get; }

    public Command<ChannelForSearching> RemoveChannelCommand { get; }

    public IReadOnlyList<Command> DateRangePresetCommands { get; }

    private IViewModelFactory ViewModelFactory { get; }

    private IAppOptions AppOptions { get; }

    private ExportReportService ExportReportService { get; }

    public Command DeleteAllChannelsCommand { get; }

    public CounterReportViewModel(ICounterReportSaveSettingsService saveSettingsService,
                                  IViewModelFactory viewModelFactory,
                                  IAnalyticsLinkService linkService,
                                  IAppOptions appOptions,
                                  ExportReportService exportReportService)
        : base(linkService, AnalyticsModules.PeopleCounter)
    {
        // Each dependency is required, so a null argument fails construction at once rather than
        // at first use.
        SaveSettingsService = saveSettingsService ?? throw new ArgumentNullException(nameof(saveSettingsService));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        ExportReportService = exportReportService ?? throw new ArgumentNullException(nameof(exportReportService));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
        StartCommand = new Command(StartReport);
        RemoveChannelCommand = new Command<ChannelForSearching>(RemoveChannel);
        DateRangePresetCommands = CreateDateRangePresetCommands();
        DeleteAllChannelsCommand = new Command(DeleteAllChannels);
    }

    private void DeleteAllChannels()
    {
        Channels?.Clear();
    }

    private IReadOnlyList<Command> CreateDateRangePresetCommands()
    {
        // Four presets, each a command whose tag is its caption. Executing one replaces DateRange
        // with a range of whole dates.
        return new List<Command>
        {
             new Command(SetWeek, tag: "Эта неделя"),
             new Command(SetPreviousWeek, tag: "Прошлая неделя"),
             new Command(SetMonths, tag: "Этот месяц"),
             new Command(SetPreviousMonths, tag: "Прошлый месяц"),
        };
    }

    private void SetPreviousMonths()
    {
        // Example: on 15 March, start is 1 February and end is the day before 1 March, so 28 or 29
        // February. In January, AddMonths(-1) rolls back to 1 December of the previous year, and
        // end is 31 December.
        var year = DateTime.Today.Year;
        var month = DateTime.Today.Month;
        var firstDateOfThisMonth = new DateTime(year, month, 1);
        var firstDateOfPreviousMonth = firstDateOfThisMonth
            .AddMonths(-1);
        var start = firstDateOfPreviousMonth.Date;
        var end = new DateTime(year, month, 1)
            .AddDays(-1.0);
        DateRange = new DateRange(start, end.Date);
    }

    private void SetMonths()
    {
        var year = DateTime.Today.Year;
        var month = DateTime.Today.Month;
        var firstDateOfThisMonth = new DateTime(year, month, 1);

        var start = firstDateOfThisMonth.Date;
        // The range runs from the 1st of the current month up to today inclusive. On the 1st it is
        // a single day, which GetInterval turns into hourly buckets.
        var end = DateTime.Today;

        DateRange = new DateRange(start.Date, end.Date);
    }

    private void SetPreviousWeek()
    {
        // DayOfWeek numbers Sunday as 0, so adding 6 modulo 7 counts days since Monday: Wednesday
        // (3) gives 2, Sunday (0) gives 6 and Monday gives 0.
        var daysFromMonday = ((int)DateTime.Today.DayOfWeek + 6) % 7;
        // Example on Wednesday the 10th: this week's Monday is the 8th, so the previous week runs
        // from Monday the 1st to Sunday the 7th.
        var weekStart = DateTime.Today
            .AddDays(-daysFromMonday)
            .AddDays(-7.0);
        var start = weekStart.Date;
        var end = DateTime.Today
            .AddDays(-daysFromMonday)
            .AddDays(-1.0);
        DateRange = new DateRange(start, end.Date);
    }

    private void SetWeek()
    {
        var daysFromMonday = ((int)DateTime.Today.DayOfWeek + 6) % 7;
        var weekStart = DateTime.Today
            .AddDays(-daysFromMonday);
        var start = weekStart.Date;
        // Ends at today rather than Sunday, so on a Monday the range is one day.
        var end = DateTime.Today;

        DateRange = new DateRange(start.Date, end.Date);
    }

    protected override Task InitializeAsync()
    {
        // Each initialization resets the range to today alone and drops any progress view left
        // from an earlier run.
        DateRange = new DateRange(DateTime.Today, DateTime.Today);

        ProgressViewModel = null;

        // The channels view model is created here rather than in the constructor. Its connect and
        // disconnect commands are replaced with ones that edit this report's Channels list, and
        // the ChannelDropped handler is removed again in CloseChannelsViewModel.
        ChannelsVm = ViewModelFactory.CreateViewModel<ChannelsViewModel>();
        ChannelsVm.ChannelDisconnectCommand = new Command<IServerChannel>(RemoveServerChannel, CanRemoveServerChannel, "Убрать из отчета");
        ChannelsVm.ChannelConnectCommand = new Command<IServerChannel>(AddChannel, CanAddChannel, "Добавить в отчет");
        ChannelsVm.ChannelDropped += ChannelDropped;

        return base.InitializeAsync();
    }

    /// <summary>
    /// Raised by the channels view model when a channel is dropped on it. It removes the first
    /// entry with the same Marker and does nothing when none matches.
    /// </summary>
    private void ChannelDropped(object sender, IServerChannel channel)
    {
        var item = Channels
                .FirstOrDefault(x => x.Marker == channel.Marker);
        if (item is not null)
        {
            Channels
                .Remove(item);
        }
    }

    /// <summary>
    /// Can-execute for the connect command. It returns false for null or for a Marker already in
    /// Channels, which keeps the list free of duplicates.
    /// </summary>
    protected override bool CanAddChannel(IServerChannel channel)
    {
        if (channel is null)
        {
            return false;
        }

        var channelListed = Channels
            .Any(s => s.Marker == channel.Marker);

        return !channelListed;
    }

    protected override void AddChannel(IServerChannel channel)
    {
        // Unlike CanAddChannel, null is an error here. A duplicate Marker is skipped silently, and
        // a new channel is added only when ServerChannelHelper allows it, so a call can end up
        // adding nothing.
        if (channel is null) throw new ArgumentNullException(nameof(channel));

        var channelListed = Channels
            .Any(s => s.Marker == channel.Marker);

        if (channelListed)
        {
            return;
        }

        if (ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
        {
            var model = new ChannelForSearching(channel.Marker, channel.Name);
            Channels.Add(model);
        }
    }

    private void RemoveChannel(ChannelForSearching channel)
    {
        Channels.Remove(channel);
    }

    /// <summary>
    /// Can-execute for the disconnect command. It is true only when the channel's Marker is already
    /// in Channels.
    /// </summary>
    private bool CanRemoveServerChannel(IServerChannel channel)
    {
        if (channel is null)
        {
            return false;
        }

        return Channels.Any(c => c.Marker == channel.Marker);
    }

    private void RemoveServerChannel(IServerChannel channel)
    {
        var item = Channels
                .FirstOrDefault(x => x.Marker == channel.Marker);
        if (item is not null)
        {
            Channels
                .Remove(item);
        }
    }

    /// <summary>
    /// This is async void because it is bound to a command. Any exception thrown here is caught
    /// by the catch blocks and never reaches the caller.
    /// </summary>
    private async void StartReport()
    {
        try
        {
            // A fresh progress view model for each run performs the fetch and holds the
            // cancellation flag.
            ProgressViewModel = ViewModelFactory.CreateViewModel<ReportProgressViewModel>();

            // Interval is fixed before the request is built, so the request and the charts use the
            // same bucket size.
            Interval = GetInterval();

            var reportRequest = new PeopleCounterReportRequest
            {
                StartTime = DateRange.Start,
                EndTime = DateRange.End,
                Channels = Channels.Select(x => x.Channel).ToList(),
                Interval = Interval,
            };
            if (ProgressViewModel is not null)
            {
                // ConfigureAwait(true) resumes on the captured context, so the property updates
                // and any MessageBox below run on the UI thread.
                var channelsCounters = await ProgressViewModel.GetEventsCountersAsync(reportRequest).ConfigureAwait(true);

                // A cancelled run clears the charts instead of showing partial counters.
                ReportChartsVm = ProgressViewModel.IsCancellationRequested
                    ? null
                    : new ReportChartsViewModel(channelsCounters, reportRequest.Interval, ExportReportService, AppOptions);
            }

            // This disposes the progress view after every finished run. A failed run closes it in
            // the catch block below.
            CloseProgressViewModel();
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // On failure the previous charts are cleared, the progress view is torn down, and only
            // the exception message is shown.
            ReportChartsVm = null;
            CloseProgressViewModel();
            MessageBox.Show(ex.Message);
        }

    }

    private TimeSpan GetInterval()
    {
        // Compares dates only. For example, 5 May to 5 May gives one-hour buckets (24 for the
        // day), while 5 May to 7 May gives one-day buckets.
        var isOneDay = DateRange.Start.Date == DateRange.End.Date;

        return isOneDay
            ? TimeSpan.FromHours(1.0)
            : TimeSpan.FromDays(1.0);
    }

    void IDropTarget.DragOver(IDropInfo dropInfo)
    {
        // Channels may be moved or copied, while folders may only be copied. Any other data leaves
        // Effects as it was.
        if (dropInfo.Data is IServerChannel)
        {
            dropInfo.Effects = DragDropEffects.Move | DragDropEffects.Copy;
        }
        else if (dropInfo.Data is FolderStateInfo)
        {
            dropInfo.Effects = DragDropEffects.Copy;
        }
    }

    /// <summary>
    /// Walks the folder tree depth first, adding each allowed channel and recursing into
    /// subfolders. AddChannel repeats the helper check and skips listed Markers, so overlapping
    /// folders add each channel once.
    /// </summary>
    private void TryAddFolderToChannels(FolderStateInfo folder)
    {
        foreach (var value in folder.Items)
        {
            if (value is IServerChannel channel && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
            {
                AddChannel(channel);
            }
            else if (value is FolderStateInfo folderState)
            {
                TryAddFolderToChannels(folderState);
            }
        }
    }

    void IDropTarget.Drop(IDropInfo dropInfo)
    {
        // The helper check here only filters the drop. AddChannel still applies its own duplicate
        // and helper checks.
        if (dropInfo.Data is IServerChannel channel && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
        {
            AddChannel(channel);
        }
        else if (dropInfo.Data is FolderStateInfo folder)
        {
            TryAddFolderToChannels(folder);
        }
    }

    protected override Task CloseAsync()
    {
        // The channels view model is unsubscribed and destroyed first. Then any running fetch is
        // cancelled and its view destroyed, and the settings service is disposed before the base
        // close runs.
        CloseChannelsViewModel();
        CloseProgressViewModel();
        SaveSettingsService.Dispose();
        return base.CloseAsync();
    }

    private void CloseChannelsViewModel()
    {
        if (ChannelsVm is not null)
        {
            ChannelsVm.ChannelDropped -= ChannelDropped;
            ChannelsVm.Destroy();
            ChannelsVm = null;
        }
    }

    private void CloseProgressViewModel()
    {
        if (ProgressViewModel is not null)
        {
            // Cancelling before Destroy stops an in-flight fetch. The null check turns later calls
            // into no-ops.
            ProgressViewModel.CancelGetEventsCounter();
            ProgressViewModel.Destroy();
            ProgressViewModel = null;
        }
    }
}
