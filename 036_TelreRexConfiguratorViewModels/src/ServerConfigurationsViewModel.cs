using Catel.MVVM;
using Catel.Services;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models.Servers.VideoServerSettings.Automation;
using TelreRex.Configurator.Services;
using TelreRex.Settings.ExportImport;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The configurations page of a video server: save the system or the user configuration on the
/// server, load the user one, restart or reboot the server, and export its settings to a file or
/// import them from one, with the groups and channels chosen in a dialog.
/// </summary>
public class ServerConfigurationsViewModel : ViewModelBase
{
    private const string FileFilter = "XML|*.xml";

    private readonly ServerConfigurationsDescriptor _descriptor;
    private readonly IViewModelFactory _viewModelFactory;
    private readonly IDialogService _dialogService;
    private readonly ISaveFileService _saveFileService;
    private readonly IOpenFileService _openFileService;
    private readonly CancellationTokenSource _lifetime = new();

    public string DialogHostId => "ServerConfigurationsDialogHostId";

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public Command SaveSystemConfigurationCommand { get; }
    public Command SaveUserConfigurationCommand { get; }
    public Command LoadUserConfigurationCommand { get; }
    public Command RestartCommand { get; }
    public Command RebootCommand { get; }
    public TaskCommand ExportCommand { get; }
    public TaskCommand ImportCommand { get; }

    public ServerConfigurationsViewModel(ServerConfigurationsDescriptor descriptor, IViewModelFactory viewModelFactory, IDialogService dialogService,
        ISaveFileService saveFileService, IOpenFileService openFileService)
    {
        _descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        _saveFileService = saveFileService ?? throw new ArgumentNullException(nameof(saveFileService));
        _openFileService = openFileService ?? throw new ArgumentNullException(nameof(openFileService));
        var server = descriptor.Server;
        SaveSystemConfigurationCommand = new Command(server.SaveSystemConfiguration);
        SaveUserConfigurationCommand = new Command(server.SaveUserConfiguration);
        LoadUserConfigurationCommand = new Command(server.LoadUserConfiguration);
        RestartCommand = new Command(server.Restart);
        RebootCommand = new Command(server.Reboot);
        ExportCommand = new TaskCommand(ExecuteExportAsync);
        ImportCommand = new TaskCommand(ExecuteImportAsync);
    }

    protected override Task CloseAsync()
    {
        _lifetime.Cancel();
        MessageQueue.Dispose();
        return base.CloseAsync();
    }

    private async Task ExecuteExportAsync()
    {
        var file = await _saveFileService.DetermineFileAsync(new DetermineSaveFileContext { Filter = FileFilter, FileName = _descriptor.Server.Name });
        if (!file.Result)
            return;
        var parameters = await AskParametersAsync(Localization.Export_Params, Localization.Export);
        if (parameters is null)
            return;
        try
        {
            await _descriptor.Server.ExportConfiguration(file.FileName, new AutomationEventsSettingsReporter(MessageQueue.Enqueue)).StartAsync(parameters, _lifetime.Token);
            MessageQueue.Enqueue(Localization.Export_Complete);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            MessageQueue.Enqueue($"{Localization.Export_Error} {e.Message}");
        }
    }

    private async Task ExecuteImportAsync()
    {
        var file = await _openFileService.DetermineFileAsync(new DetermineOpenFileContext { Filter = FileFilter, CheckFileExists = true });
        if (!file.Result)
            return;
        var parameters = await AskParametersAsync(Localization.Import_Params, Localization.Import);
        if (parameters is null)
            return;
        try
        {
            await _descriptor.Server.ImportConfiguration(file.FileName, new ImportReporter(MessageQueue), new AutomationEventsSettingsReporter(MessageQueue.Enqueue))
                .StartAsync(parameters, _lifetime.Token);
            MessageQueue.Enqueue(Localization.Import_Complete);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            MessageQueue.Enqueue($"{Localization.Import_Error} {e.Message}");
        }
    }

    /// <summary>
    /// Every group and channel starts chosen; null when the dialog is cancelled.
    /// </summary>
    private async Task<ExportImportParameters?> AskParametersAsync(string caption, string okCaption)
    {
        var channelNames = _descriptor.Server.VideoChannels.Select(channel => channel.Name).ToArray();
        var parameters = new ExportImportParameters
        {
            ShouldNamesBeCopied = true,
            ShouldNetworkBeCopied = true,
            ShouldMacrosAndEventsBeCopied = true,
            ShouldServerSettingsBeCopied = true,
            ShouldChannelSettingsBeCopied = channelNames.Select(_ => true).ToArray(),
        };
        var dialog = _viewModelFactory.CreateViewModel<ExportImportParametersViewModel>(
            new ExportImportParametersViewModel.ConstructorArgs(parameters, channelNames, caption, okCaption));
        return await _dialogService.ShowDialogAsync(dialog, DialogHostId, _lifetime.Token) is true ? parameters : null;
    }
}
