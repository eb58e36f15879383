/*
 * Collects report parameters (a date range, a time-of-day range, days of the week and a list of
 * channels) and asks an analytics request sender for a device activity report model. Channels join
 * the list through the channels panel commands or by dropping single channels or whole folders.
 * They leave through the remove commands or the panel's ChannelDropped event, and entries are
 * matched by Marker. Each report run first cancels any previous search and creates a fresh
 * cancellation token source. IsSearchInProgress follows the current report model's own flag
 * through a PropertyChanged subscription that moves whenever CurrentReportModel changes. Closing
 * removes the subscriptions, cancels the search and disposes the settings model.
 */
namespace TelreRex.Reports.DeviceActivity.ViewModels;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Catel.Data;
using Catel.Logging;
using Catel.MVVM;

using GongSolutions.Wpf.DragDrop;

using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Reports;
using TelreRex.Client.ViewModels;

using TelreRex.Reports.ViewModels.Base;

using TelreRex.UICommon;

/// <summary>
///     Реализует вью-модель для отчета по активности воспроизведения УУ.
/// </summary>
public class DeviceActivityReportViewModel : BaseReportViewModel, IDropTarget
{
    /// <summary>
    ///     Объект, отправляющий запросы в сервис аналитики для создания отчета
    /// </summary>
    private readonly DeviceActivityRequestSender _deviceActivityRequestSender;

    /// <summary>
    ///     Последний созданный отчет.
    /// </summary>
    private DeviceActivityReportModel _lastReportModel;

    /// <summary>
    ///     Токен для отмены запущенного поиска.
    /// </summary>
    private CancellationTokenSource _searchCancellationTokenSource;

    /// <summary>
    ///     Журнал для ошибок создания отчета.
    /// </summary>
    private static readonly ILog ReportLog = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The default expression runs once, when the static fields are initialized, so the starting
    /// date range is the moment of type initialization, not of each instance's creation.
    /// </summary>
    public static readonly PropertyData SelectedDateRangeProperty = RegisterProperty<DeviceActivityReportViewModel, DateRange>((x => x.SelectedDateRange), new DateRange(DateTime.Now, DateTime.Now));

    public static readonly PropertyData SelectedTimeRangeProperty = RegisterProperty<DeviceActivityReportViewModel, TimeRange>((x => x.SelectedTimeRange), TimeRange.AllDay);

    public static readonly PropertyData SelectedDaysOfWeekProperty = RegisterProperty<DeviceActivityReportViewModel, DaysOfWeek>((x => x.SelectedDaysOfWeek), DaysOfWeek.All);

    /// <summary>
    /// Registered under the name CurrentReportModel, which OnPropertyChanged compares against to
    /// move the report model subscription.
    /// </summary>
    public static readonly PropertyData ReportModelProperty = RegisterProperty<DeviceActivityReportViewModel, DeviceActivityReportModel>((x => x.CurrentReportModel));
    public static readonly PropertyData ChannelsViewModelProperty = RegisterProperty<DeviceActivityReportViewModel, ChannelsViewModel>((x => x.ChannelsViewModel));

    public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<DeviceActivityReportViewModel, double>((x => x.DeviceListWidth));

    public static readonly PropertyData ModelProperty = RegisterProperty<DeviceActivityReportViewModel, DeviceActivityReportSettingsService>((x => x.Model));

    public static readonly PropertyData SelectedChannelProperty = RegisterProperty<DeviceActivityReportViewModel, ChannelForSearching>((x => x.SelectedChannel));

    /// <summary>
    /// Set to true by every cancel, including the implicit one at the start of CreateReportAsync,
    /// and reset to false right after that call.
    /// </summary>
    public bool IsSearchCancelled
    {
        get => GetValue<bool>(IsSearchCancelledProperty);
        set => SetValue(IsSearchCancelledProperty, value);
    }

    /// <summary>
    /// Catel keeps this value in sync with the property of the same name on Model, so the width
    /// lives in the settings service.
    /// </summary>
    [ViewModelToModel(nameof(TelreRex.Reports.DeviceActivity.ViewModels.DeviceActivityReportViewModel.DeviceListWidth))]
    public double DeviceListWidth
    {
        get => GetValue<double>(DeviceListWidthProperty);
        set => SetValue(DeviceListWidthProperty, value);
    }

    public ChannelForSearching SelectedChannel
    {
        get => GetValue<ChannelForSearching>(SelectedChannelProperty);
        set => SetValue(SelectedChannelProperty, value);
    }

    public bool IsChannelsExpanded
    {
        get => GetValue<bool>(IsChannelsExpandedProperty);
        set => SetValue(IsChannelsExpandedProperty, value);
    }

    public bool IsSearchInProgress
    {
        get => GetValue<bool>(IsSearchInProgressProperty);
        set => SetValue(IsSearchInProgressProperty, value);
    }

    /// <summary>
    /// Only CreateReportAsync assigns this; each assignment passes through OnPropertyChanged, which
    /// moves the PropertyChanged subscription to the new report model.
    /// </summary>
    public DeviceActivityReportModel CurrentReportModel
    {
        get => GetValue<DeviceActivityReportModel>(ReportModelProperty);
        private set { SetValue(ReportModelProperty, value); }
    }

    /// <summary>
    /// Like the time range and days of week below, this is mirrored to the settings service through
    /// the ViewModelToModel mapping, so a selection is stored there and not only in this view
    /// model.
    /// </summary>
    [ViewModelToModel(nameof(TelreRex.Reports.DeviceActivity.ViewModels.DeviceActivityReportViewModel.SelectedDateRange))]
    public DateRange SelectedDateRange
    {
        get => GetValue<DateRange>(SelectedDateRangeProperty);
        set => SetValue(SelectedDateRangeProperty, value);
    }

    [ViewModelToModel(nameof(TelreRex.Reports.DeviceActivity.ViewModels.DeviceActivityReportViewModel.SelectedTimeRange))]
    public TimeRange SelectedTimeRange
    {
        get => GetValue<TimeRange>(SelectedTimeRangeProperty);
        set => SetValue(SelectedTimeRangeProperty, value);
    }

    [ViewModelToModel(nameof(TelreRex.Reports.DeviceActivity.ViewModels.DeviceActivityReportViewModel.SelectedDaysOfWeek))]
    public DaysOfWeek SelectedDaysOfWeek
    {
        get => GetValue<DaysOfWeek>(SelectedDaysOfWeekProperty);
        set => SetValue(SelectedDaysOfWeekProperty, value);
    }

    /// <summary>
    /// With a 30-minute step, a 24-hour span gives 48 selectable positions, and 4-hour labels give
    /// 6 labels on it.
    /// </summary>
    public TimeSpan TimeSelectorStep { get; } = TimeSpan.FromMinutes(30);

    public TimeSpan TimeSelectorLabelsStep { get; } = TimeSpan.FromHours(4);

    /// <summary>
    ///     Вью-модель список каналов.
    /// </summary>
    public ChannelsViewModel ChannelsViewModel
    {
        get => GetValue<ChannelsViewModel>(ChannelsViewModelProperty);
        private init => SetValue(ChannelsViewModelProperty, value);
    }

    /// <summary>
    /// Catel treats this as the model behind the ViewModelToModel properties; with
    /// SupportIEditableObject off, it does not call BeginEdit, EndEdit or CancelEdit on the
    /// settings service.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    private DeviceActivityReportSettingsService Model
    {
        get => GetValue<DeviceActivityReportSettingsService>(ModelProperty);
        init => SetValue(ModelProperty, value);
    }

    /// <summary>
    ///     Инициализация экземпляра <see cref="DeviceActivityReportViewModel" />
    /// </summary>
    public DeviceActivityReportViewModel(DeviceActivityReportSettingsService settings, IAnalyticsLinkService analyticsLinkService, IViewModelFactory viewModelFactory, IAnalyticsLinkService linkService)
        : base(linkService, AnalyticsModules.DeviceControlDetector)
    {
        // Two link services are taken: analyticsLinkService feeds the request sender, while
        // linkService goes to the base class together with the module identifier.
        _deviceActivityRequestSender = new DeviceActivityRequestSender(analyticsLinkService);
        Model = settings ?? throw new ArgumentNullException(nameof(settings));

        CreateReportCommand = new TaskCommand(CreateReportAsync);
        // Removes the exact ChannelForSearching item passed from the list, unlike
        // RemoveServerChannel and ChannelDropped, which look the entry up by Marker.
        RemoveChannelCommand = new Command<ChannelForSearching>(channel => { Channels.Remove(channel); });
        // The can-execute test reads a plain field, so every place that creates or clears the
        // token source must call RaiseCanExecuteChanged for the button state to follow.
        CancelCommand = new Command(ExecuteCancelCommand, () => _searchCancellationTokenSource is not null);
        ChangeExpandCommand = new Command(() => IsChannelsExpanded = !IsChannelsExpanded);

        ChannelsViewModel = viewModelFactory.CreateViewModel<ChannelsViewModel>();
        // The channels panel uses these two commands; their can-execute checks keep the connect
        // and disconnect actions consistent with the current list.
        ChannelsViewModel.ChannelDisconnectCommand = new Command<IServerChannel>(RemoveServerChannel, CanRemoveServerChannel, "Убрать из отчета");
        ChannelsViewModel.ChannelConnectCommand = new Command<IServerChannel>(AddChannel, CanAddChannel, "Добавить в отчет");
        // Unsubscribed in CloseAsync; this view model would otherwise remain referenced by the
        // panel's event.
        ChannelsViewModel.ChannelDropped += ChannelDropped;

        // The list is the settings service's own collection, so every add or remove here changes
        // the stored settings directly.
        Channels = settings.Channels;
        IsChannelsExpanded = true;
    }

    /// <summary>
    ///     Список каналов для отчета.
    /// </summary>
    public ObservableCollection<ChannelForSearching> Channels { get; }

    public Command<ChannelForSearching> RemoveChannelCommand { get; }
    public Command CancelCommand { get; }
    public TaskCommand CreateReportCommand { get; }
    public Command ChangeExpandCommand { get; }

    /// <summary>
    ///     Очищает ресурсы и закрывает окно
    /// </summary>
    protected override Task CloseAsync()
    {
        // The report model's handler is removed here because OnPropertyChanged only detaches it
        // when CurrentReportModel is reassigned.
        if (CurrentReportModel is not null)
        {
            CurrentReportModel.PropertyChanged -= CurrentReportModelOnPropertyChanged;
        }

        if (ChannelsViewModel is not null)
        {
            ChannelsViewModel.ChannelDropped -= ChannelDropped;
        }

        // Same steps as ExecuteCancelCommand, apart from the flag updates, so a search still
        // running is stopped before the view closes.
        if (_searchCancellationTokenSource is not null)
        {
            _searchCancellationTokenSource.Cancel();
            _searchCancellationTokenSource.Dispose();
            _searchCancellationTokenSource = null;
            CancelCommand.RaiseCanExecuteChanged();
        }

        // Disposed before the base close, after the last use of the settings-backed Channels list
        // in this method.
        Model.Dispose();

        return base.CloseAsync();
    }

    /// <summary>
    ///     Изменилось свойство.
    /// </summary>
    /// <param name="e">Данные о изменении свойства.</param>
    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        // The change arguments are not used for the old value; _lastReportModel remembers the
        // previous model so its handler can be removed before the new one is attached.
        if (e.PropertyName == nameof(CurrentReportModel))
        {
            if (_lastReportModel is not null)
            {
                _lastReportModel.PropertyChanged -= CurrentReportModelOnPropertyChanged;
            }

            if (CurrentReportModel is not null)
            {
                // Copies the flag once on assignment, because the handler below only reacts to
                // later changes.
                IsSearchInProgress = CurrentReportModel.IsSearchInProgress;
                CurrentReportModel.PropertyChanged += CurrentReportModelOnPropertyChanged;
            }
            else
            {
                IsSearchInProgress = false;
            }

            _lastReportModel = CurrentReportModel;
        }

        // Called for every property change, so Catel's own processing, such as ViewModelToModel
        // mapping, still runs.
        base.OnPropertyChanged(e);
    }

    /// <summary>
    ///     Отрабатывает событие добавления канала в список <see cref="Channels" />
    /// </summary>
    /// <param name="channel">Канал для добавления</param>
    protected override void AddChannel(IServerChannel channel)
    {
        // Shared by the connect command, single-channel drops and folder drops.
        if (channel is null)
        {
            throw new ArgumentNullException(nameof(channel));
        }

        // A channel already present by Marker is ignored silently; CanAddChannel makes the same
        // duplicate check but does not apply the eligibility test below.
        if (Channels.Any(s => s.Marker == channel.Marker))
        {
            return;
        }

        // A channel the helper rejects is left out with no message, so a folder drop adds only the
        // channels that qualify.
        if (ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
        {
            // A new ChannelForSearching is built from the marker and name; removal therefore
            // matches by Marker, not by reference to the server channel.
            Channels.Add(new ChannelForSearching(channel.Marker, channel.Name));
        }
    }

    /// <summary>
    ///     Проверяет, можно ли добавить канал в отчет
    /// </summary>
    /// <param name="channel">Канал для добавления</param>
    /// <returns>Возвращает true, если канал можно добавить в отчет</returns>
    protected override bool CanAddChannel(IServerChannel channel) => channel is not null && Channels.All(s => s.Marker != channel.Marker);

    #region IDropTarget

    /// <summary>
    ///     Элемент/элементы перетаскиваются над областью отчета.
    /// </summary>
    /// <param name="dropInfo">Данные о перетаскиваемых элементах.</param>
    public void DragOver(IDropInfo dropInfo)
    {
        // Data of any other type leaves Effects untouched; folders allow only copy, while single
        // channels allow copy or move.
        switch (dropInfo.Data)
        {
            case IServerChannel:
                dropInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
                break;
            case FolderStateInfo:
                dropInfo.Effects = DragDropEffects.Copy;
                break;
        }
    }

    /// <summary>
    ///     Перетаскивание элемента/элементов завершено.
    /// </summary>
    /// <param name="dropInfo">Данные о перетаскиваемых элементах.</param>
    public void Drop(IDropInfo dropInfo)
    {
        // Mirrors DragOver: only server channels and folders are handled, and anything else
        // dropped is ignored.
        switch (dropInfo.Data)
        {
            case IServerChannel channel:
                AddChannel(channel);
                break;
            case FolderStateInfo folder:
                TryAddFolderToChannels(folder);
                break;
        }
    }

    /// <summary>
    ///     Проверяет перетаскиваемую папку, рекурсивно проходя все ее подпапки,
    ///     и добавляет все каналы, которые возможно добавить в список каналов.
    /// </summary>
    /// <param name="folder">Папка, выбранная для проверки.</param>
    private void TryAddFolderToChannels(FolderStateInfo folder)
    {
        // Depth-first walk: channels go through AddChannel, so duplicates and ineligible channels
        // are skipped, and nested folders are walked recursively.
        foreach (var item in folder.Items)
        {
            switch (item)
            {
                case IServerChannel nodeChannel:
                    AddChannel(nodeChannel);
                    break;
                case FolderStateInfo childFolder:
                    TryAddFolderToChannels(childFolder);
                    break;
            }
        }
    }

    #endregion

    /// <summary>
    /// Example: when a run is started while another is pending, the first call cancels and discards
    /// the old token source, so the older request sees cancellation and ends in the silent
    /// OperationCanceledException branch.
    /// </summary>
    private async Task CreateReportAsync()
    {
        ExecuteCancelCommand();
        IsSearchCancelled = false;

        // The channel markers are copied into an array at this point, so edits to the list during
        // the search do not change the request.
        var request = new DeviceActivityReportRequest(SelectedDateRange.Start, SelectedDateRange.End, SelectedTimeRange.Start, SelectedTimeRange.End, SelectedDaysOfWeek, Channels.Select(x => x.Channel).ToArray());

        _searchCancellationTokenSource = new CancellationTokenSource();
        CancelCommand.RaiseCanExecuteChanged();
        // Clearing the model first detaches the old report's handler through OnPropertyChanged and
        // sets IsSearchInProgress to false, which the next line overrides.
        CurrentReportModel = null;
        IsSearchInProgress = true;
        try
        {
            // The token is read from the field when the call starts, so replacing the field later
            // does not change the token this call uses.
            CurrentReportModel = await _deviceActivityRequestSender.GetDeviceActivityReportModelAsync(request, _searchCancellationTokenSource.Token);
            // The channel panel stays expanded only when the report holds no channel reports; with
            // one or more, it collapses.
            IsChannelsExpanded = CurrentReportModel.ChannelsReports.Count < 1;
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            // Any failure other than cancellation is logged and shown to the user; the current
            // model stays null.
            ReportLog.Error(ex, "Не удалось создать отчет по активности УУ");
            MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            // Runs on success, cancellation and error alike; on success, later changes to the
            // report model's own flag can set it again through the handler.
            IsSearchInProgress = false;
        }
    }

    /// <summary>
    ///     Возможно ли убрать канал из списка каналов
    /// </summary>
    /// <param name="channel">Канал, который хотим убрать из списка</param>
    /// <returns>Возвращает true, если канал можно убрать из списка</returns>
    private bool CanRemoveServerChannel(IServerChannel channel) => channel is not null && Channels.Any(c => c.Marker == channel.Marker);

    /// <summary>
    ///     Убрать канал из списка каналов
    /// </summary>
    /// <param name="removingChannel">Канал, который убираем из списка</param>
    private void RemoveServerChannel(IServerChannel removingChannel)
    {
        // Matching by Marker finds the list entry created in AddChannel; when no entry matches,
        // nothing changes.
        var findFirst = Channels.FirstOrDefault(x => x.Marker == removingChannel.Marker);
        if (findFirst is not null)
        {
            Channels.Remove(findFirst);
        }
    }

    /// <summary>
    /// Both the Cancel button and the start of CreateReportAsync use this; when no search is
    /// pending, only the two flags change.
    /// </summary>
    private void ExecuteCancelCommand()
    {
        if (_searchCancellationTokenSource is not null)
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
        if (e.PropertyName == nameof(DeviceActivityReportModel.IsSearchInProgress))
        {
            // Keeps the view's flag equal to the report model's flag for as long as that model is
            // current.
            IsSearchInProgress = CurrentReportModel.IsSearchInProgress;
        }
    }

    /// <summary>
    /// Raised by the channels panel; like RemoveServerChannel, it removes the list entry with the
    /// same Marker, if one exists.
    /// </summary>
    private void ChannelDropped(object sender, IServerChannel channel)
    {
        var findFirst = Channels.FirstOrDefault(x => x.Marker == channel.Marker);
        if (findFirst is not null)
        {
            Channels.Remove(findFirst);
        }
    }

    /// <summary>
    /// These registrations sit at the end of the class but serve the same properties as the block
    /// above; the properties read them only at run time.
    /// </summary>
    public static readonly PropertyData IsSearchInProgressProperty = RegisterProperty<DeviceActivityReportViewModel, bool>(x => x.IsSearchInProgress);
    public static readonly PropertyData IsChannelsExpandedProperty = RegisterProperty<DeviceActivityReportViewModel, bool>(x => x.IsChannelsExpanded);
    public static readonly PropertyData IsSearchCancelledProperty = RegisterProperty<DeviceActivityReportViewModel, bool>(x => x.IsSearchCancelled);
}
