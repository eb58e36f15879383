/*
 * Drives the heat-map report screen: channels are gathered into a shared collection through the
 * channels panel's connect and disconnect commands or by dragging channels and folders, and
 * FormReport sends them with the chosen date range, time range and days of week to
 * HeatMapRequestSender. The result lands in CurrentReportModel, and OnPropertyChanged moves a
 * PropertyChanged subscription from the old model to the new one so IsSearchInProgress mirrors the
 * model's own flag. One CancellationTokenSource covers each request; a new report or Cancel
 * signals and disposes the previous one, and CancelCommand is enabled only while a source exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Reports;
using TelreRex.Client.ViewModels;
using TelreRex.Reports.ViewModels;
using TelreRex.Reports.ViewModels.Base;
using TelreRex.UICommon;
using static TelreRex.Client.SDK.ServerChannelHelper;

namespace TelreRex.Reports.HeatMaps.ViewModels
{
  internal class HeatMapReportViewModel : BaseReportViewModel, IReportType, IDropTarget
  {
    /// <summary>
    /// The default DateRange is built once, when the static field is initialised, so it holds the
    /// date at type load rather than at each view model's creation.
    /// </summary>
    public static readonly PropertyData SelectedDateRangeProperty = RegisterProperty<HeatMapReportViewModel, DateRange>(x => x.SelectedDateRange, new DateRange(DateTime.Now, DateTime.Now));
    public static readonly PropertyData SelectedTimeRangeProperty = RegisterProperty<HeatMapReportViewModel, TimeRange>(x => x.SelectedTimeRange, TimeRange.AllDay);
    public static readonly PropertyData SelectedDaysOfWeekProperty = RegisterProperty<HeatMapReportViewModel, DaysOfWeek>(x => x.SelectedDaysOfWeek, DaysOfWeek.All);
    public static readonly PropertyData ReportModelProperty = RegisterProperty<HeatMapReportViewModel, HeatMapReportModel>(x => x.CurrentReportModel);
    public static readonly PropertyData ChannelsViewModelProperty = RegisterProperty<HeatMapReportViewModel, ChannelsViewModel>(x => x.ChannelsViewModel);
    public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<HeatMapReportViewModel, double>(x => x.DeviceListWidth);
    public static readonly PropertyData ModelProperty = RegisterProperty<HeatMapReportViewModel, HeatMapReportSettingsService>(x => x.Model);
    public static readonly PropertyData SelectedChannelProperty = RegisterProperty<HeatMapReportViewModel, ChannelForSearching>(x => x.SelectedChannel);
    public static readonly PropertyData IsSearchInProgressProperty = RegisterProperty<HeatMapReportViewModel, bool>(x => x.IsSearchInProgress);
    public static readonly PropertyData IsChannelsExpandedProperty = RegisterProperty<HeatMapReportViewModel, bool>(x => x.IsChannelsExpanded);
    public static readonly PropertyData IsSearchCancelledProperty = RegisterProperty<HeatMapReportViewModel, bool>(x => x.IsSearchCancelled);
    /// <summary>
    /// Remembers which model holds the subscription, because by the time OnPropertyChanged runs,
    /// CurrentReportModel already returns the new value.
    /// </summary>
    private HeatMapReportModel _lastReportModel;
    /// <summary>
    /// Non-null from the start of FormReport until the next cancel or close;
    /// CanExecuteCancelCommand reads only this.
    /// </summary>
    private CancellationTokenSource _searchCancellationTokenSource;

    /// <summary>
    /// The first link service feeds the request sender and the second goes to the base class;
    /// settings, viewModelFactory and presentationParams are checked for null and throw.
    /// </summary>
    public HeatMapReportViewModel(HeatMapReportSettingsService settings, IAnalyticsLinkService analyticsLinkService,
      IViewModelFactory viewModelFactory, IAnalyticsLinkService linkService,
      HeatMapPresentationParams presentationParams) : base(linkService, AnalyticsModules.Heatmap)
    {
      Model = settings ?? throw new ArgumentNullException(nameof(settings));
      ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
      PresentationParams = presentationParams ?? throw new ArgumentNullException(nameof(presentationParams));
      HeatMapRequestSender = new HeatMapRequestSender(analyticsLinkService);
      FormReportCommand = new Command(FormReport);
      RemoveChannelCommand = new Command<ChannelForSearching>(RemoveChannel);
      CancelCommand = new Command(ExecuteCancelCommand, CanExecuteCancelCommand);
      ChangeExpandCommand = new Command(ExecuteChangeExpandCommand);

      // The settings' collection object itself, not a copy, so every add or remove here changes
      // the settings as well.
      Channels = settings.Channels;
      IsChannelsExpanded = true;
    }

    public TimeSpan TimeSelectorStep { get; } = TimeSpan.FromMinutes(30);
    public TimeSpan TimeSelectorLabelsStep { get; } = TimeSpan.FromHours(4);

    public bool IsSearchCancelled
    {
      get { return GetValue<bool>(IsSearchCancelledProperty); }
      set { SetValue(IsSearchCancelledProperty, value); }
    }

    [ViewModelToModel]
    public double DeviceListWidth
    {
      get { return GetValue<double>(DeviceListWidthProperty); }
      set { SetValue(DeviceListWidthProperty, value); }
    }

    public ChannelForSearching SelectedChannel
    {
      get { return GetValue<ChannelForSearching>(SelectedChannelProperty); }
      set { SetValue(SelectedChannelProperty, value); }
    }

    public bool IsChannelsExpanded
    {
      get { return GetValue<bool>(IsChannelsExpandedProperty); }
      set { SetValue(IsChannelsExpandedProperty, value); }
    }

    public bool IsSearchInProgress
    {
      get { return GetValue<bool>(IsSearchInProgressProperty); }
      set { SetValue(IsSearchInProgressProperty, value); }
    }

    public HeatMapReportModel CurrentReportModel
    {
      get { return GetValue<HeatMapReportModel>(ReportModelProperty); }
      private set { SetValue(ReportModelProperty, value); }
    }

    [ViewModelToModel]
    public DateRange SelectedDateRange
    {
      get { return GetValue<DateRange>(SelectedDateRangeProperty); }
      set { SetValue(SelectedDateRangeProperty, value); }
    }

    [ViewModelToModel]
    public TimeRange SelectedTimeRange
    {
      get { return GetValue<TimeRange>(SelectedTimeRangeProperty); }
      set { SetValue(SelectedTimeRangeProperty, value); }
    }

    [ViewModelToModel]
    public DaysOfWeek SelectedDaysOfWeek
    {
      get { return GetValue<DaysOfWeek>(SelectedDaysOfWeekProperty); }
      set { SetValue(SelectedDaysOfWeekProperty, value); }
    }

    public ChannelsViewModel ChannelsViewModel
    {
      get { return GetValue<ChannelsViewModel>(ChannelsViewModelProperty); }
      private set { SetValue(ChannelsViewModelProperty, value); }
    }

    public ObservableCollection<ChannelForSearching> Channels { get; }

    public Command<ChannelForSearching> RemoveChannelCommand { get; }

    public Command CancelCommand { get; }
    public Command FormReportCommand { get; }

    public Command ChangeExpandCommand { get; }

    [Model(SupportIEditableObject = false)]
    private HeatMapReportSettingsService Model
    {
      get { return GetValue<HeatMapReportSettingsService>(ModelProperty); }
      set { SetValue(ModelProperty, value); }
    }

    private HeatMapRequestSender HeatMapRequestSender { get; }
    private IViewModelFactory ViewModelFactory { get; }
    private HeatMapPresentationParams PresentationParams { get; }

    /// <summary>
    /// Wires the channels panel to this report: its connect and disconnect commands act on Channels
    /// through the marker-matching checks below, and a channel dropped on the panel is taken out of
    /// the report.
    /// </summary>
    protected override Task InitializeAsync()
    {
      ChannelsViewModel = ViewModelFactory.CreateViewModel<ChannelsViewModel>(null);
      ChannelsViewModel.ChannelDisconnectCommand = new Command<IServerChannel>(RemoveServerChannel, CanRemoveServerChannel, "Убрать из отчета");
      ChannelsViewModel.ChannelConnectCommand = new Command<IServerChannel>(AddChannel, CanAddChannel, "Добавить в отчет");
      ChannelsViewModel.ChannelDropped += ChannelDropped;
      return base.InitializeAsync();
    }

    /// <summary>
    /// Undoes the handlers added in InitializeAsync and OnPropertyChanged, signals any pending
    /// request, then disposes the settings model before the base close.
    /// </summary>
    protected override Task CloseAsync()
    {
      if (CurrentReportModel != null)
      {
        CurrentReportModel.PropertyChanged -= CurrentReportModelOnPropertyChanged;
      }
      if (ChannelsViewModel != null)
      {
        ChannelsViewModel.ChannelDropped -= ChannelDropped;
      }
      if (_searchCancellationTokenSource != null)
      {
        _searchCancellationTokenSource.Cancel();
        _searchCancellationTokenSource.Dispose();
        _searchCancellationTokenSource = null;
        CancelCommand.RaiseCanExecuteChanged();
      }
      Model.Dispose();
      return base.CloseAsync();
    }

    /// <summary>
    /// When CurrentReportModel changes, the handler leaves the previous model and joins the new
    /// one, and IsSearchInProgress is copied at once so it is right even before the new model
    /// raises a change; a null model means no search is running.
    /// </summary>
    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(CurrentReportModel))
      {
        if (_lastReportModel != null)
        {
          _lastReportModel.PropertyChanged -= CurrentReportModelOnPropertyChanged;
        }
        if (CurrentReportModel != null)
        {
          IsSearchInProgress = CurrentReportModel.IsSearchInProgress;
          CurrentReportModel.PropertyChanged += CurrentReportModelOnPropertyChanged;
        }
        else
        {
          IsSearchInProgress = false;
        }
        _lastReportModel = CurrentReportModel;
      }

      if (e.PropertyName == nameof(IsChannelsExpanded))
      {
        // Keeps the presentation parameters in step with the panel, including when FormReport
        // collapses or expands it.
        PresentationParams.IsPanelExpanded = IsChannelsExpanded;
      }

      base.OnPropertyChanged(e);
    }

    private void ExecuteChangeExpandCommand()
    {
      IsChannelsExpanded = !IsChannelsExpanded;
    }

    private bool CanExecuteCancelCommand()
    {
      return _searchCancellationTokenSource != null;
    }

    /// <summary>
    /// Also called at the start of FormReport, which then sets IsSearchCancelled back to false, so
    /// only a user cancel leaves it true.
    /// </summary>
    private void ExecuteCancelCommand()
    {
      if (_searchCancellationTokenSource != null)
      {
        _searchCancellationTokenSource.Cancel();
        _searchCancellationTokenSource.Dispose();
        _searchCancellationTokenSource = null;
        CancelCommand.RaiseCanExecuteChanged();
      }

      IsSearchInProgress = false;
      IsSearchCancelled = true;
    }

    private void CurrentReportModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Only IsSearchInProgress is relayed; other changes on the report model are ignored here.
      if (e.PropertyName == nameof(CurrentReportModel.IsSearchInProgress))
      {
        IsSearchInProgress = CurrentReportModel.IsSearchInProgress;
      }
    }

    private void RemoveChannel(ChannelForSearching channel)
    {
      Channels.Remove(channel);
    }

    /// <summary>
    /// Channels are matched by Marker, not by reference, since the list holds ChannelForSearching
    /// wrappers rather than IServerChannel objects.
    /// </summary>
    private bool CanRemoveServerChannel(IServerChannel channel)
    {
      if (channel == null)
      {
        return false;
      }
      return Channels.Any(c => c.Marker == channel.Marker);
    }

    /// <summary>
    /// Removes the first entry with the same Marker; no match means nothing happens.
    /// </summary>
    private void RemoveServerChannel(IServerChannel removingChannel)
    {
      var channel = Channels.FirstOrDefault(x => x.Marker == removingChannel.Marker);
      if (channel != null)
      {
        Channels.Remove(channel);
      }
    }

    /// <summary>
    /// Order matters: the previous request is signalled before a new token source replaces the
    /// field, and CurrentReportModel is cleared before IsSearchInProgress is set, because clearing
    /// it drives the flag to false through OnPropertyChanged. A null result is turned into an
    /// exception so it shows as an error. The panel stays expanded only when the report has no
    /// channel reports. Cancellation is swallowed silently, and the token source stays in place
    /// until the next FormReport or close.
    /// </summary>
    private async void FormReport()
    {
      ExecuteCancelCommand();
      IsSearchCancelled = false;

      var period = CalculatePeriod(SelectedDateRange);

      var reportRequest = new HeatMapReportRequest
      {
        StartDate = SelectedDateRange.Start,
        EndDate = SelectedDateRange.End,
        StartTimeOfDaty = SelectedTimeRange.Start,
        EndTimeOfDaty = SelectedTimeRange.End,
        DaysOfWeek = SelectedDaysOfWeek,
        Period = period,
        Channels = Channels.Select(x => x.Channel).ToList()
      };

      // Creating the source before raising RaiseCanExecuteChanged is what enables the Cancel
      // button for this request.
      _searchCancellationTokenSource = new CancellationTokenSource();
      CancelCommand.RaiseCanExecuteChanged();

      CurrentReportModel = null;
      IsSearchInProgress = true;

      try
      {
        CurrentReportModel = await HeatMapRequestSender.GetHeatMapReportModelAsync(reportRequest, _searchCancellationTokenSource.Token);
        if (CurrentReportModel == null)
        {
          throw new InvalidOperationException("Не удалось получить отчет");
        }
        IsChannelsExpanded = CurrentReportModel.ChannelReports.Count < 1;
      }
      catch (OperationCanceledException)
      {
      }
      catch (Exception ex)
      {
        ShowError(ex.Message);
      }
      finally
      {
        IsSearchInProgress = false;
      }
    }

    // Kept out of FormReport, so that a report is made where WPF is not loaded.
    private static void ShowError(string message) => MessageBox.Show(message);

    /// <summary>
    /// Spans the whole range up to one second before midnight after End, splits it into 100 parts,
    /// then rounds. A single day gives 86399 s / 100 = about 14.4 minutes, rounded to 10 minutes; a
    /// ten-day range gives about 144 minutes, rounded to 2 hours.
    /// </summary>
    private static TimeSpan CalculatePeriod(DateRange dateRange)
    {
      var totalDuration = dateRange.End + TimeSpan.FromDays(1) - TimeSpan.FromSeconds(1) - dateRange.Start;
      var totalMilliseconds = totalDuration.TotalMilliseconds;
      var period = TimeSpan.FromMilliseconds(totalMilliseconds / 100);
      return RoundPeriod(period);
    }

    /// <summary>
    /// Rounds down to a unit chosen by size: multiples of 5 minutes under an hour, whole hours
    /// under a day, whole days under a week, whole weeks under 30 days, else multiples of 30 days.
    /// For example, 30 hours becomes 24 hours and 10 days becomes 7 days.
    /// </summary>
    private static TimeSpan RoundPeriod(TimeSpan period)
    {
      if (period.TotalHours < 1)
      {
        return TimeSpan.FromMinutes(CalculateRoundPeriod(period.TotalMinutes, 5));
      }
      if (period.TotalDays < 1)
      {
        return TimeSpan.FromMinutes(CalculateRoundPeriod(period.TotalMinutes, 60));
      }
      if (period.TotalDays < 7)
      {
        return TimeSpan.FromHours(CalculateRoundPeriod(period.TotalHours, 24));
      }
      if (period.TotalDays < 30)
      {
        return TimeSpan.FromDays(CalculateRoundPeriod(period.TotalDays, 7));
      }
      return TimeSpan.FromDays(CalculateRoundPeriod(period.TotalDays, 30));
    }

    /// <summary>
    /// Truncates to an integer, then floors to a multiple of divider by integer division. The
    /// minimum of 2 only matters in the 5-minute branch: 3 minutes gives 0, so 2 minutes is
    /// returned; every other branch already yields at least its divider.
    /// </summary>
    private static int CalculateRoundPeriod(double total, int divider)
    {
      return Math.Max((int)total / divider * divider, 2);
    }

    /// <summary>
    /// Raised by the channels panel; a channel dropped there leaves the report, matched by Marker.
    /// </summary>
    private void ChannelDropped(object sender, IServerChannel channel)
    {
      var channelForSearching = Channels.FirstOrDefault(x => x.Marker == channel.Marker);
      if (channelForSearching != null)
      {
        Channels.Remove(channelForSearching);
      }
    }

    /// <summary>
    /// False for null or for a Marker already in the list, which disables the panel's connect
    /// command for that channel.
    /// </summary>
    protected override bool CanAddChannel(IServerChannel channel)
    {
      if (channel == null)
      {
        return false;
      }
      return Channels.Any(s => s.Marker == channel.Marker) == false;
    }

    /// <summary>
    /// Unlike CanAddChannel, null throws here; a duplicate Marker is skipped, and a channel
    /// rejected by CanAddChannelInUserListNoAdam is skipped without notice.
    /// </summary>
    protected override void AddChannel(IServerChannel channel)
    {
      if (channel == null)
      {
        throw new ArgumentNullException(nameof(channel));
      }
      if (Channels.Any(s => s.Marker == channel.Marker))
      {
        return;
      }
      if (channel.CanAddChannelInUserListNoAdam())
      {
        var channelForSearching = new ChannelForSearching(channel.Marker, channel.Name);
        Channels.Add(channelForSearching);
      }
    }

    #region IDropTarget Members

    /// <summary>
    /// Channels accept Move or Copy and folders only Copy; any other data leaves Effects untouched,
    /// so the drop is not offered.
    /// </summary>
    void IDropTarget.DragOver(IDropInfo dropInfo)
    {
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
    /// Both paths end in AddChannel, so duplicates and channels rejected there are skipped the same
    /// way as with the connect command.
    /// </summary>
    void IDropTarget.Drop(IDropInfo dropInfo)
    {
      
      if (dropInfo.Data is IServerChannel channel)
      {
        AddChannel(channel);
        return;
      }
      
      if (dropInfo.Data is FolderStateInfo sourceItem)
      {
        TryAddFolderToChannels(sourceItem);
      }
    }

    /// <summary>
    /// Walks nested folders depth-first and adds each channel found; items that are neither
    /// channels nor folders are ignored.
    /// </summary>
    private void TryAddFolderToChannels(FolderStateInfo folder)
    {
      foreach (var item in folder.Items)
      {
        if (item is IServerChannel itemChannel)
        {
          AddChannel(itemChannel);
        }
        else if (item is FolderStateInfo itemFolder)
        {
          TryAddFolderToChannels(itemFolder);
        }
      }
    }

    #endregion
  }
}
