/*
 * Drives a view that first asks for enterprise server credentials and then shows the
 * client-settings export view model. EnterpriseViewModel is the one slot the view shows. It starts
 * as a loading view model, then holds either a cached export view model or a new auth view model
 * whose command runs the sign-in. A successful sign-in builds an export/import session, wraps it
 * in an export view model, caches that for ten minutes and shows it. Each of the three checked
 * failure paths puts its messages into Errors and returns to the auth step, and each replaced view
 * model is closed in the background.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Catel.Collections;
using Catel.Data;
using Catel.MVVM;

using Microsoft.Extensions.Logging.Abstractions;

using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.ClientSettings.ViewModels.Enterprise;
using TelreRex.Client.Services;
using TelreRex.ClientSettings.Services;
using TelreRex.UICommon;

using LazyCache;

#nullable enable

namespace TelreRex.ClientSettings.ViewModels;

internal class ExportClientSettingsViewModel : ViewModelBase
{
    /// <summary>
    /// Registered Catel properties raise change notifications on assignment, and OnPropertyChanged
    /// depends on the old value reported for EnterpriseViewModel.
    /// </summary>
    public static readonly PropertyData EnterpriseViewModelProperty =
        RegisterProperty<ExportClientSettingsViewModel, ViewModelBase>(x => x.EnterpriseViewModel);

    public static readonly PropertyData OperationErrorProperty =
        RegisterProperty<ExportClientSettingsViewModel, bool>(x => x.OperationError);

    public ViewModelBase EnterpriseViewModel
    {
        get => GetValue<ViewModelBase>(EnterpriseViewModelProperty);
        private set => SetValue(EnterpriseViewModelProperty, value);
    }

    public bool OperationError
    {
        get => GetValue<bool>(OperationErrorProperty);
        private set => SetValue(OperationErrorProperty, value);
    }

    /// <summary>
    /// A single instance refilled in place by SetErrors, so a view bound to it sees new messages
    /// without rebinding.
    /// </summary>
    public ObservableCollection<string> Errors { get; } = [];

    /// <summary>
    /// Cancelled and disposed in CloseAsync; each sign-in links its own token to it, so closing the
    /// view aborts a pending request.
    /// </summary>
    private readonly CancellationTokenSource _lifeTime = new();

    /// <summary>
    /// How long a successful export view model stays in AppCache; while it is there, opening the
    /// view again skips the sign-in step.
    /// </summary>
    private readonly TimeSpan _cachePeriod = TimeSpan.FromMinutes(10);

    private IAppEventsLog AppEventsLog { get; }

    private IAppCache AppCache { get; }

    private IViewModelFactory ViewModelFactory { get; }

    public ExportClientSettingsViewModel(
        IViewModelFactory viewModelFactory,
        IAppEventsLog appEventsLog,
        IAppCache appCache)
    {
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        AppEventsLog = appEventsLog ?? throw new ArgumentNullException(nameof(appEventsLog));
        AppCache = appCache ?? throw new ArgumentNullException(nameof(appCache));
    }

    protected override async Task InitializeAsync()
    {
        // The loading view model fills the slot while the cache lookup and auth view model setup
        // run.
        EnterpriseViewModel = ViewModelFactory.CreateViewModel<EnterpriseAuthLoadingViewModel>();

        await LoadExportClientSettingsAsync();

        await base.InitializeAsync();
    }

    private async Task LoadExportClientSettingsAsync()
    {
        OperationError = false;

        AuthenticationServiceReporter reporter = new(AppEventsLog);

        await CreateAuthViewModelAsync(reporter);

        SetErrors(reporter);
    }

    private void SetErrors(AuthenticationServiceReporter reporter)
    {
        var errors = reporter.Errors.Select(x => x.Message).ToList();

        SetErrors(errors);
    }

    /// <summary>
    /// OperationError is true exactly when the list is non-empty, so an empty list clears both the
    /// flag and the shown messages.
    /// </summary>
    private void SetErrors(IReadOnlyList<string> errors)
    {
        OperationError = errors.Any();
        Errors.Clear();
        errors.ForEach(e => Errors.Add(e));
    }

    private async Task CreateAuthViewModelAsync(AuthenticationServiceReporter reporter)
    {
        // A cached export view model, keyed by its type name, means a sign-in already succeeded
        // within the cache period, so it is shown directly and no auth command is attached.
        if (await AppCache.GetAsync<EnterpriseExportViewModel>(nameof(EnterpriseExportViewModel)) is { } vm)
        {
            EnterpriseViewModel = vm;
            return;
        }

        var authViewModel = ViewModelFactory.CreateViewModel<EnterpriseAuthViewModel>();

        await authViewModel.InitializeViewModelAsync();
        // The command is attached after initialization, and its can-execute check reads the shown
        // view model.
        authViewModel.AuthCommand = new TaskCommand(() => ExecuteAuthCommand(authViewModel), CanExecuteAuthCommand);

        EnterpriseViewModel = authViewModel;
    }

    /// <summary>
    /// Returns false while the loading or export view model is shown, so a second sign-in cannot
    /// start while one is running.
    /// </summary>
    private bool CanExecuteAuthCommand() => EnterpriseViewModel is EnterpriseAuthViewModel { HasErrors: false };

    private async Task ExecuteAuthCommand(EnterpriseAuthViewModel enterpriseAuthViewModel)
    {
        // The request is cancelled after 8 seconds or when the view closes, whichever comes first.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(_lifeTime.Token);

        cts.CancelAfter(TimeSpan.FromSeconds(8));

        OperationError = false;

        AuthenticationServiceReporter reporter = new(AppEventsLog);

        // Replacing the slot also closes this auth view model through OnPropertyChanged, so each
        // failure path below shows a newly created auth view model or the cached export one.
        EnterpriseViewModel = ViewModelFactory.CreateViewModel<EnterpriseAuthLoadingViewModel>();

        IEnterpriseClientSettingsService? service = await EnterpriseServiceFactory.TryCreateEnterpriseServiceForSettings(
            new Uri(enterpriseAuthViewModel.EnteredServerAddress),
            enterpriseAuthViewModel.EnteredLogin,
            enterpriseAuthViewModel.EnteredPassword,
            reporter,
            NullLogger.Instance,
            cts.Token);

        // No service was created, so the messages the reporter collected are shown and the user
        // goes back to the auth step.
        if (service is null)
        {
            SetErrors(reporter);
            await CreateAuthViewModelAsync(reporter);
            return;
        }

        var exportClientSettings = new ExportImportClientSettingsSession(service, reporter);

        // Any exception from session initialization becomes a single error message.
        try
        {
            await exportClientSettings.InitAsync(cts.Token);
        }
        catch (Exception ex)
        {
            SetErrors([ex.Message]);
            await CreateAuthViewModelAsync(reporter);
            return;
        }

        // Initialization can also return normally with errors recorded in the reporter, and these
        // are treated as a failure.
        if (reporter.HasErrors)
        {
            SetErrors(reporter);
            await CreateAuthViewModelAsync(reporter);
            return;
        }

        var profilesViewModel = ViewModelFactory.CreateViewModel<EnterpriseExportViewModel>(exportClientSettings);

        // Stored under the type name, the same key CreateAuthViewModelAsync looks up.
        AppCache.Add(nameof(EnterpriseExportViewModel), profilesViewModel, _cachePeriod);

        EnterpriseViewModel = profilesViewModel;

    }

    protected override Task CloseAsync()
    {
        // Cancelling first aborts any sign-in still waiting on a linked token.
        _lifeTime.Cancel();

        _lifeTime.Dispose();

        return base.CloseAsync();
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // Each replacement of EnterpriseViewModel closes the view model it replaced. The close
        // task is handed to TaskWatcher, not awaited, because this handler is synchronous.
        if (e.PropertyName == nameof(EnterpriseViewModel) &&
            e.OldValue is ViewModelBase previousViewModel)
        {
            TaskWatcher.Watch(previousViewModel.CancelAndCloseViewModelAsync(),
                $"{previousViewModel}.CancelAndCloseViewModelAsync() failed");
        }
    }
}
