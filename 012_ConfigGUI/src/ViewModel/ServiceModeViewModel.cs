/*
 * Tracks a running service migration while the server is in service mode and lets the user cancel
 * it. After model initialization a long-running task finds the first migration in progress, then
 * polls its status every three seconds and hands each result to the UI thread through the
 * dispatcher captured at construction. A missing status or an HTTP API error sends the view back
 * to the server list. Dispose or a successful cancel stops polling through the shared cancellation
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK.Http;
using RendaTra;

namespace ConfigGUI.ViewModel;

public sealed class ServiceModeViewModel : HttpServiceViewModel<ServiceModeView, DataModel>
{
    /// <summary>
    /// Captured in the constructor from the creating thread; the polling loop uses it to set
    /// properties and navigate on that thread.
    /// </summary>
    private readonly Dispatcher _dispatcher;

    public MigrationDataInfo MigrationData
    {
        get => _migrationData;
        set
        {
            OnPropertyChanged(nameof(IsShowIndeterminate));
            RaisePropertyChanged(ref _migrationData, value);
        }
    }

    /// <summary>
    /// True until the first polled status arrives, so the view can show an indeterminate state
    /// while it waits.
    /// </summary>
    public bool IsShowIndeterminate => MigrationData is null;

    public RelayCommand CancelMigrationCommand { get; }

    /// <summary>
    /// Shared stop signal for the polling loop and its delays; cancelled by DisposeTimer.
    /// </summary>
    private readonly CancellationTokenSource _lifeTime = new();
    private MigrationData _currentMigration = null;
    private MigrationDataInfo _migrationData;

    private AnalyticsServer Server => Model.Data.ActiveServer;

    private Uri ServerUri => GetServerUri(Server.Data);

    public ServiceModeViewModel(AnalyticServiceHttp httpService) : base (httpService)
    {
        // Cancelling stays disabled until a status has been received.
        CancelMigrationCommand = new RelayCommand(CancelMigrationExecute, () => MigrationData != null);
        _dispatcher = Dispatcher.CurrentDispatcher;
    }

    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();

        StartUpdateTask();
    }

    private void StartUpdateTask()
    {
        Task.Factory.StartNew(async () =>
        {
            try
            {
                IReadOnlyList<TelreRex.Analytics.SDK.MigrationData> migrations = await
                    GetServiceMigrationsAsync(ServerUri, _lifeTime.Token);

                // Only the first migration with status InProgress is tracked; if none exists the
                // task ends without polling.
                _currentMigration = migrations
                    .Select(x => x.Convert())
                    .FirstOrDefault(x => x.Status == MigrationStatus.InProgress);

                if (_currentMigration is null)
                    return;

                do
                {
                    // A null result means no status is available, which ends the loop and
                    // navigates back.
                    var result = await GetStatusMigrationsAsync(ServerUri, _currentMigration.Id, _lifeTime.Token);

                    if(result is not null)
                    {
                        _dispatcher.Invoke(() => MigrationData = result.Convert());
                    }
                    else
                    {
                        _dispatcher.Invoke(Back);
                        return;
                    }

                    // The delay observes the lifetime token, so a cancel during the wait raises
                    // OperationCanceledException, which ends the task silently.
                    await Task.Delay(TimeSpan.FromSeconds(3), _lifeTime.Token);
                }
                while (!_lifeTime.IsCancellationRequested);
            }
            catch (OperationCanceledException)
            { }
            catch (HttpApiException)
            {
                _dispatcher.Invoke(Back);
            }
        }, TaskCreationOptions.LongRunning);
    }

    public override void Dispose()
    {
        DisposeTimer();

        base.Dispose();
    }

    private void DisposeTimer()
    {
        // Makes repeated calls harmless: after a successful cancel, the later Dispose does nothing
        // here.
        if (_lifeTime.IsCancellationRequested)
            return;

        _lifeTime.Cancel();
        _lifeTime.Dispose();
    }

    private async void CancelMigrationExecute()
    {
        var dialog = new YesNoSimpleModalDialog
        {
            Title = "ОТМЕНА МИГРАЦИИ",
            MainText = "Вы действительно хотите отменить процесс миграции?"
        };

        try
        {
            ConnectError = null;
            SuccessStatus = null;
            IsConnect = true;

            var result = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
            if (!result)
            {
                IsConnect = false;
                return;
            }

            // The cancel request gets its own 5-second timeout, independent of the polling
            // lifetime.
            using var cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            result = await CancelMigrationsAsync(ServerUri, _currentMigration.Id, cancellation.Token);

            if (result)
            {
                // Stops polling before the server restarts, then clears the tracked migration and
                // refreshes the command state.
                DisposeTimer();
                _currentMigration = null;
                CancelMigrationCommand.RaiseCanExecuteChanged();

                var infoDialog = new InfoDialogWithRedirectButton
                {
                    Title = "ПЕРЕЗАПУСК СЕРВЕРА",
                    MainText = "Сервер перешёл в штатный режим. Для дальнейшей работы авторизуйтесь заново.",
                    RedirectText = "Перейти на начальную страницу"
                };

                result = await MaterialDesignDialogHelper.ShowDialog<bool>(infoDialog);

                if (result)
                {
                    NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(Model, ViewContainer);

                    return;
                }
                else
                {
                    // If the user stays on the page, the dialog text is shown as a success
                    // message.
                    SuccessStatus = infoDialog.MainText;
                }
            }
            else
            {
                ConnectError = "Не удалось отменить миграцию";
            }
        }
        catch (Exception ex)
        {
            ConnectError = "Ошибка отмены миграции: " + ex.Message;
        }

        IsConnect = false;
    }

    protected override void Back()
    {
        // Goes straight to the server list without calling base.Back.
        NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(Model, ViewContainer);
    }
}
