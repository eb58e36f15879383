using System.Collections.ObjectModel;
using System.Windows;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Reports;
using TelreRex.Client.ViewModels;
using TelreRex.Reports.ViewModels.Base;
using TelreRex.UICommon;

namespace TelreRex.Reports.Visitors.ViewModels;

/// <summary>
/// The unique-visitors report: the cameras, days and grouping step chosen (kept by the settings
/// service), the request with its progress, and the charts of the reply; on request it repeats
/// itself every minute.
/// </summary>
public class VisitorsReportViewModel : BaseReportViewModel, IDropTarget
{
    private static readonly AgeRange[] AllAgeRanges =
        [new(null, 18), new(18, 30), new(30, 45), new(45, 60), new(60, null)];
    private static readonly Gender[] AllGenders = [Gender.Male, Gender.Female];
    private static readonly Emotion[] AllEmotions =
        [Emotion.Neutral, Emotion.Happiness, Emotion.Sadness, Emotion.Surprise, Emotion.Anger];

    public static readonly PropertyData SaveSettingsServiceProperty = RegisterProperty<VisitorsReportViewModel, IVisitorsReportSaveSettingsService>(x => x.SaveSettingsService);
    public static readonly PropertyData DateRangeProperty = RegisterProperty<VisitorsReportViewModel, DateRange>(x => x.DateRange);
    public static readonly PropertyData IntervalProperty = RegisterProperty<VisitorsReportViewModel, ReportInterval>(x => x.Interval);
    public static readonly PropertyData ChannelsProperty = RegisterProperty<VisitorsReportViewModel, ObservableCollection<ChannelForSearching>>(x => x.Channels);
    public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<VisitorsReportViewModel, double>(x => x.DeviceListWidth);
    public static readonly PropertyData ChannelsVmProperty = RegisterProperty<VisitorsReportViewModel, ChannelsViewModel>(x => x.ChannelsVm);
    public static readonly PropertyData SelectedChannelProperty = RegisterProperty<VisitorsReportViewModel, ChannelForSearching>(x => x.SelectedChannel);
    public static readonly PropertyData ProgressViewModelProperty = RegisterProperty<VisitorsReportViewModel, VisitorsReportProgressViewModel>(x => x.ProgressViewModel);
    public static readonly PropertyData ReportChartsVmProperty = RegisterProperty<VisitorsReportViewModel, ReportChartsViewModel>(x => x.ReportChartsVm);
    public static readonly PropertyData IsAutoUpdateProperty = RegisterProperty<VisitorsReportViewModel, bool>(x => x.IsAutoUpdate);
    public static readonly PropertyData ErrorMessageProperty = RegisterProperty<VisitorsReportViewModel, string>(x => x.ErrorMessage);

    [Model]
    private IVisitorsReportSaveSettingsService SaveSettingsService
    {
        get => GetValue<IVisitorsReportSaveSettingsService>(SaveSettingsServiceProperty);
        set => SetValue(SaveSettingsServiceProperty, value);
    }

    [ViewModelToModel(nameof(SaveSettingsService))]
    public DateRange DateRange
    {
        get => GetValue<DateRange>(DateRangeProperty);
        set => SetValue(DateRangeProperty, value);
    }

    [ViewModelToModel(nameof(SaveSettingsService), nameof(IVisitorsReportSaveSettingsService.Interval), ConverterType = typeof(ReportIntervalConverter))]
    public ReportInterval Interval
    {
        get => GetValue<ReportInterval>(IntervalProperty);
        set => SetValue(IntervalProperty, value);
    }

    public IReadOnlyList<ReportInterval> AllIntervals => ReportInterval.All;

    [ViewModelToModel(nameof(SaveSettingsService))]
    public ObservableCollection<ChannelForSearching> Channels => GetValue<ObservableCollection<ChannelForSearching>>(ChannelsProperty);

    [ViewModelToModel(nameof(SaveSettingsService))]
    public double DeviceListWidth
    {
        get => GetValue<double>(DeviceListWidthProperty);
        set => SetValue(DeviceListWidthProperty, value);
    }

    public ChannelsViewModel ChannelsVm
    {
        get => GetValue<ChannelsViewModel>(ChannelsVmProperty);
        private set => SetValue(ChannelsVmProperty, value);
    }

    public ChannelForSearching SelectedChannel
    {
        get => GetValue<ChannelForSearching>(SelectedChannelProperty);
        set => SetValue(SelectedChannelProperty, value);
    }

    public VisitorsReportProgressViewModel ProgressViewModel
    {
        get => GetValue<VisitorsReportProgressViewModel>(ProgressViewModelProperty);
        private set => SetValue(ProgressViewModelProperty, value);
    }

    public ReportChartsViewModel ReportChartsVm
    {
        get => GetValue<ReportChartsViewModel>(ReportChartsVmProperty);
        private set => SetValue(ReportChartsVmProperty, value);
    }

    public bool IsAutoUpdate
    {
        get => GetValue<bool>(IsAutoUpdateProperty);
        set => SetValue(IsAutoUpdateProperty, value);
    }

    public string ErrorMessage
    {
        get => GetValue<string>(ErrorMessageProperty);
        private set => SetValue(ErrorMessageProperty, value);
    }

    public TaskCommand StartCommand { get; }

    public Command<ChannelForSearching> RemoveChannelCommand { get; }

    public Command DeleteAllChannelsCommand { get; }

    private IViewModelFactory ViewModelFactory { get; }
    private IChannelsProvider ChannelsProvider { get; }
    private IAppOptions AppOptions { get; }
    private ExportReportService ExportReportService { get; }
    private UniqueReportExecution UniqueReportExecution { get; }
    private Updater Updater { get; }

    public VisitorsReportViewModel(IVisitorsReportSaveSettingsService saveSettingsService,
                                   IViewModelFactory viewModelFactory,
                                   IAnalyticsLinkService linkService,
                                   IChannelsProvider channelsProvider,
                                   IAppOptions appOptions,
                                   ExportReportService exportReportService)
        : base(linkService, AnalyticsModules.FaceDetector)
    {
        SaveSettingsService = saveSettingsService ?? throw new ArgumentNullException(nameof(saveSettingsService));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
        ExportReportService = exportReportService ?? throw new ArgumentNullException(nameof(exportReportService));
        UniqueReportExecution = new UniqueReportExecution(linkService);
        Updater = new Updater(() => _ = Dispatcher.InvokeAsync(StartReportAsync), TimeSpan.FromMinutes(1));

        StartCommand = new TaskCommand(StartReportAsync);
        RemoveChannelCommand = new Command<ChannelForSearching>(channel => Channels.Remove(channel));
        DeleteAllChannelsCommand = new Command(() => Channels.Clear());
    }

    private static System.Windows.Threading.Dispatcher Dispatcher => Application.Current?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher;

    protected override Task InitializeAsync()
    {
        Interval ??= ReportInterval.All[0];
        ChannelsVm = ViewModelFactory.CreateViewModel<ChannelsViewModel>();
        ChannelsVm.ChannelDisconnectCommand = new Command<IServerChannel>(RemoveServerChannel, CanRemoveServerChannel, "Убрать из отчета");
        ChannelsVm.ChannelConnectCommand = new Command<IServerChannel>(AddChannel, CanAddChannel, "Добавить в отчет");
        ChannelsVm.ChannelDropped += ChannelDropped;
        return base.InitializeAsync();
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(IsAutoUpdate))
        {
            Updater.SetState(IsAutoUpdate);
        }
    }

    /// <summary>
    /// Asks the analytics server behind the cameras for the days chosen, from the first one's
    /// midnight to the end of the last, and shows the reply's charts. A server that cannot build
    /// the report is not asked; a failure leaves no charts and its message.
    /// </summary>
    private async Task StartReportAsync()
    {
        if (ProgressViewModel is not null || DateRange is null || Interval is null)
            return;

        var request = new VisitorsReportRequest
        {
            StartTime = DateRange.Start.Date,
            EndTime = DateRange.End.Date.AddDays(1),
            Interval = Interval.Interval,
            AgeRanges = AllAgeRanges,
            Genders = AllGenders,
            Detail = true,
            Channels = Channels.Select(x => x.Channel).Where(x => x is not null).ToList(),
            ExcludeGroups = [],
        };

        ErrorMessage = null;
        ProgressViewModel = ViewModelFactory.CreateViewModel<VisitorsReportProgressViewModel>();
        try
        {
            if (!await UniqueReportExecution.CanExecuteAsync(request, CancellationToken.None).ConfigureAwait(true))
            {
                ErrorMessage = "Нет сервера аналитики, строящего этот отчёт";
                ReportChartsVm = null;
                return;
            }

            var response = await ProgressViewModel.GetEventsCountersAsync(request).ConfigureAwait(true);
            ReportChartsVm = response is null
                ? null
                : new ReportChartsViewModel(new StatisticProcessor(ChannelsProvider, response), ExportReportService, AppOptions,
                    AllAgeRanges, AllGenders, AllEmotions);
        }
        catch (Exception ex)
        {
            ReportChartsVm = null;
            ErrorMessage = ex.Message;
        }
        finally
        {
            await CloseProgressViewModelAsync();
        }
    }

    private async Task CloseProgressViewModelAsync()
    {
        var progress = ProgressViewModel;
        ProgressViewModel = null;
        if (progress is not null)
            await progress.CloseViewModelAsync(false);
    }

    protected override bool CanAddChannel(IServerChannel channel) => channel is not null && Channels.All(s => s.Marker != channel.Marker);

    protected override void AddChannel(IServerChannel channel)
    {
        if (channel is null) throw new ArgumentNullException(nameof(channel));
        if (CanAddChannel(channel) && channel.CanAddChannelInUserListNoAdam())
        {
            Channels.Add(new ChannelForSearching(channel.Marker, channel.Name));
        }
    }

    private bool CanRemoveServerChannel(IServerChannel channel) => channel is not null && Channels.Any(c => c.Marker == channel.Marker);

    private void RemoveServerChannel(IServerChannel channel) => ChannelDropped(this, channel);

    private void ChannelDropped(object sender, IServerChannel channel)
    {
        var item = Channels.FirstOrDefault(x => x.Marker == channel.Marker);
        if (item is not null)
            Channels.Remove(item);
    }

    void IDropTarget.DragOver(IDropInfo dropInfo)
    {
        if (dropInfo.Data is IServerChannel)
            dropInfo.Effects = DragDropEffects.Move | DragDropEffects.Copy;
        else if (dropInfo.Data is FolderStateInfo)
            dropInfo.Effects = DragDropEffects.Copy;
    }

    void IDropTarget.Drop(IDropInfo dropInfo)
    {
        if (dropInfo.Data is IServerChannel channel)
            AddChannel(channel);
        else if (dropInfo.Data is FolderStateInfo folder)
            AddFolder(folder);
    }

    private void AddFolder(FolderStateInfo folder)
    {
        foreach (var item in folder.Items)
        {
            if (item is IServerChannel channel)
                AddChannel(channel);
            else if (item is FolderStateInfo child)
                AddFolder(child);
        }
    }

    protected override async Task CloseAsync()
    {
        Updater.SetState(false);
        if (ChannelsVm is not null)
        {
            ChannelsVm.ChannelDropped -= ChannelDropped;
            await ChannelsVm.CloseViewModelAsync(false);
            ChannelsVm = null;
        }

        await CloseProgressViewModelAsync();
        await (ReportChartsVm?.CloseViewModelAsync(false) ?? Task.CompletedTask);
        SaveSettingsService.Dispose();
        await base.CloseAsync();
    }
}
