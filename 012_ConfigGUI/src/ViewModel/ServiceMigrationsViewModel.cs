/*
 * Lists a server's pending service migrations, shows details of the selected one and starts a
 * migration after the user confirms. After the model is initialized, a background task fetches the
 * migrations, stores them on the active server and publishes the ones not yet completed, ordered
 * by last update. Assigning a selection fires the object's own PropertyChanged handler, which
 * loads that migration's report synchronously and derives the detail type and failed persons from
 * it. Running a migration relies on the request parameters built during that initial load, because
 * their timeout bounds the run request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using JetBrains.Annotations;
using RendaTra;
using System.Threading;
using System.Threading.Tasks;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

public sealed class ServiceMigrationsViewModel : HttpServiceViewModel<ServiceMigrations, DataModel>
{
    public ICommand RunMigrationCommand { get; }

    public ICommand NavigateEditPersonCommand { get; }

    public ServiceMigrationsViewModel(AnalyticServiceHttp httpService) : base (httpService)
    {
        // The run command is enabled only for a non-null MigrationData whose IsAvailable is true.
        RunMigrationCommand = new RelayCommand<MigrationData>(RunMigration, x => x is { IsAvailable:true });
        NavigateEditPersonCommand = new RelayCommand(NavigateToEditPersonView);

        // The view model listens to its own change notifications so that assigning
        // SelectedMigrationData loads the matching report; Dispose removes this handler.
        PropertyChanged += OnPropertyChanged;
    }

    public override void Dispose()
    {
        PropertyChanged -= OnPropertyChanged;

        base.Dispose();
    }

    public ObservableCollection<MigrationData> Migrations
    {
        get => _migrations;
        set => RaisePropertyChanged(ref _migrations, value);
    }

    public MigrationData SelectedMigrationData
    {
        get => _selectedMigrationData;
        set => RaisePropertyChanged(ref _selectedMigrationData, value);
    }

    public MigrationDataReport SelectedMigrationDataReport
    {
        get => _selectedMigrationDataReport;
        set => RaisePropertyChanged(ref _selectedMigrationDataReport, value);
    }

    public MigrationDetailType MigrationDetailType
    {
        get => _migrationDetailType;
        set => RaisePropertyChanged(ref _migrationDetailType, value);
    }
    /// <summary>
    /// Set only by FilterMigrationDetail and raises no change notification; it is non-null only for
    /// a face migration report that has person failures.
    /// </summary>
    public IReadOnlyList<TelreRex.Analytics.SDK.PersonData> FailedPersons { get; set; }

    /// <summary>
    /// Re-read on every access, so ServerUri and ServerUser follow whichever server is active at
    /// the moment of the call.
    /// </summary>
    private AnalyticsServer Server => Model.Data.ActiveServer;

    private Uri ServerUri => GetServerUri(Server.Data);

    private TelreRex.Analytics.SDK.ServerUser ServerUser => GetServerUser(Server.Data);

    /// <summary>
    /// Built only by CheckMigrations after a successful load; RunMigration reads its Timeout, so
    /// the load must finish before a migration is run.
    /// </summary>
    private RequestParameters _requestParams;
    private ObservableCollection<MigrationData> _migrations;
    private MigrationData _selectedMigrationData;
    private MigrationDataReport _selectedMigrationDataReport;
    private MigrationDetailType _migrationDetailType;

    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();

        Initialize();
    }

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SelectedMigrationData))
        {
            try
            {
                // Wraps the async report call in a started task, unwraps the nested task and
                // blocks until the report arrives, so the report and detail type are both set
                // before the handler returns; a null selection skips the request and clears the
                // report.
                SelectedMigrationDataReport = SelectedMigrationData is null ? null : Task.Factory.StartNew(() =>
                    GetReportMigrationsAsync(ServerUri, SelectedMigrationData.Id))
                    .Unwrap()
                    .GetAwaiter()
                    .GetResult()
                    .Convert();

                // With a null report this yields None and clears FailedPersons.
                MigrationDetailType = FilterMigrationDetail(SelectedMigrationDataReport);
            }
            catch (Exception ex)
            {
                // Failures are written to the console and rethrown to the code that set the
                // selection.
                Console.WriteLine(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Only a report whose Id matches the face template migration yields Face; any other report, or
    /// null, yields None.
    /// </summary>
    private MigrationDetailType FilterMigrationDetail([CanBeNull] MigrationDataReport dataReport)
    {
        if(dataReport?.Id == "face-method-template-migration")
        {
            // Collects, as strings, the person ids of failures that are
            // PersonObjectMigrationFailed; other failed object types are ignored.
            var personObjects = dataReport.FailedObjects
                .OfType<PersonObjectMigrationFailed>()
                .Select(x => x.PersonObjectId.ToString())
                .ToList();
            if(personObjects.Any())
            {
                // Looks up the failed persons with a blocking wait, using SetupRequest defaults
                // that include the server user; with no person failures no request is made.
                FailedPersons = Task.Factory.StartNew(() =>
                    _httpService.FaceRecognition.GetPersonsAsync(personObjects, SetupRequest(), CancellationToken.None))
                    .Unwrap()
                    .GetAwaiter()
                    .GetResult();
            }
            else
                FailedPersons = null;

            return MigrationDetailType.Face;
        }

        FailedPersons = null;

        return MigrationDetailType.None;
    }

    /// <summary>
    /// Builds parameters for the active server with its user and a 10-second timeout unless another
    /// is given.
    /// </summary>
    private RequestParameters SetupRequest(TimeSpan? timeout = null) => new RequestParameters
    {
        ServerAddress = ServerUri,
        Timeout = timeout ?? TimeSpan.FromSeconds(10),
        User = ServerUser
    };

    private void Initialize()
    {
        // Returns at once while the migrations load on a thread-pool thread.
        Task.Run(CheckMigrations);
    }

    private async Task CheckMigrations()
    {
        try
        {
            // Refreshes the server's stored migration list first; a non-null result means the
            // fetch failed and the displayed list stays unchanged.
            var error = await GetConnectErrorOnGetServiceMigrations(CancellationToken.None).ConfigureAwait(true);

            if (error is null)
            {
                var server = Model.Data.ActiveServer;
                var settings = server.Data.ServiceMigrations;

                // Completed migrations are hidden and the rest listed oldest update first, so an
                // entry updated at 09:00 comes before one updated at 10:00.
                var migrations = settings
                    .Where(x => x.Status != MigrationStatus.Completed)
                    .OrderBy(x => x.LastUpdate);
                Migrations = new ObservableCollection<MigrationData>(migrations);

                var serverUri = GetServerUri(server.Data);
                // Unlike SetupRequest, these parameters carry no user; RunMigration uses only
                // their timeout.
                _requestParams = new RequestParameters
                {
                    ServerAddress = serverUri,
                    Timeout = TimeSpan.FromSeconds(10)
                };
            }
        }
        catch
        {
            // Any exception during the load only sets this message; Migrations keeps its previous
            // value.
            ConnectError = "Произошла неизвестная ошибка при получении миграций";
        }
    }

    protected override void Back()
    {
        base.Back();

        NavigationManager.NavigateTo<ConfigMain, ConfigMainViewModel, DataModel>(Model, ViewContainer, _httpService);
    }

    /// <summary>
    /// async void command handler, so every exception is caught here and turned into ConnectError.
    /// </summary>
    public async void RunMigration(MigrationData data)
    {
        var dialog = new YesNoSimpleModalDialog
        {
            Title = "ПОДТВЕРЖДЕНИE ЗАПУСКА МИГРАЦИИ",
            MainText = "Вы действительно хотите запустить процесс миграции?" + Environment.NewLine
                + "(Сервер перезапустится и будет недоступен некоторое время)"
        };

        try
        {
            // Thrown inside the try, so a null argument ends as a ConnectError message through
            // ReportError.
            if (data is null) throw new ArgumentNullException(nameof(data));

            ConnectError = null;
            SuccessStatus = null;
            // IsConnect stays true for the whole operation and is reset on every path except the
            // final navigation.
            IsConnect = true;

            var result = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
            if (!result)
            {
                IsConnect = false;
                return;
            }

            // The run request is cancelled after the stored timeout, 10 seconds as set by
            // CheckMigrations.
            using var cancellation = new CancellationTokenSource(_requestParams.Timeout);
            result = await RunMigrationsAsync(ServerUri, data.Id, cancellation.Token);

            if (result)
            {
                var infoDialog = new InfoDialogWithRedirectButton
                {
                    Title = "ПЕРЕЗАПУСК СЕРВЕРА",
                    MainText = "Сервер перешёл в сервисный режим. Для дальнейшей работы авторизуйтесь заново.",
                    RedirectText = "Перейти на начальную страницу"
                };

                result = await MaterialDesignDialogHelper.ShowDialog<bool>(infoDialog);
                if (result)
                {
                    NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(Model, ViewContainer);
                    return;
                }
            }

            // Reached both when the run request returns false and when the restart dialog returns
            // false.
            ConnectError = "Не удалось запустить миграцию";
        }
        catch (Exception ex)
        {
            ReportError("Ошибка запуска миграции", ex);
        }

        IsConnect = false;
    }

    private void ReportError(string msg, Exception ex)
    {
        // Joins the text and the exception message, e.g. "X" and "timeout" give "X: timeout".
        ConnectError = msg + ": " + ex.Message;
    }

    private void NavigateToEditPersonView()
    {
        // Passes this view model to the new view and sets the new view model's Parameter to true.
        var vm = NavigationManager.NavigateTo<PersonStorageSettings, PersonStorageSettingsViewModel, DataModel>(Model, ViewContainer, _httpService, this);
        vm.Parameter = true;
    }

    private async Task<string> GetConnectErrorOnGetServiceMigrations(CancellationToken token)
    {
        // Cleared first so that only an error recorded during this fetch counts.
        ConnectError = null;

        var migrations = await GetServiceMigrationsAsync(ServerUri, token);
        // A non-blank ConnectError after the fetch is treated as failure and returned without
        // updating the server.
        if (!string.IsNullOrWhiteSpace(ConnectError))
            return ConnectError;

        var migrationList = migrations
            .Select(x => x.Convert())
            .ToList();

        // Stores the converted migrations on the active server, from where CheckMigrations reads
        // them back.
        Server.UpdateServiceMigrations(migrationList);

        return ConnectError;
    }
}
