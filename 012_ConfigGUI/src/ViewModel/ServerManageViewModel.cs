/*
 * Backs the server management screen with commands to reboot the active server and to export or
 * import its configuration as a JSON file. Reboot asks for confirmation, sends the request through
 * the inherited HTTP helpers, reports the outcome through the status properties and then returns
 * to the server list. Export and import first pick a file path. They then navigate to a dedicated
 * view, passing the model, the path and the HTTP service.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using Microsoft.Win32;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

public sealed class ServerManageViewModel : HttpServiceViewModel<ServerManage, DataModel>
{
    public ICommand RebootCommand { get; }
    public ICommand ExportConfigurationCommand { get; }
    public ICommand ImportConfigurationCommand { get; }
    
    /// <summary>
    /// Set for the whole reboot attempt so that a second call to Reboot returns at once; export and
    /// import do not check it.
    /// </summary>
    private bool _isAction;

    public ServerManageViewModel(AnalyticServiceHttp httpService) 
        : base(httpService)
    {
        RebootCommand = new CommandHandler(Reboot);
        ExportConfigurationCommand = new CommandHandler(ExportConfiguration);
        ImportConfigurationCommand = new CommandHandler(ImportConfiguration);
    }

    /// <summary>
    /// Async void because it is bound to a command; once an attempt starts, the finally block
    /// always clears the busy flags, even on early return or exception.
    /// </summary>
    private async void Reboot()
    {
        // Ignores repeated clicks while a reboot is already in progress, including while the
        // confirmation dialog is open; they return before the try, so the busy flags stay set.
        if (_isAction)
            return;

        try
        {
            _isAction = true;

            IsConnect = true;
            // Statuses left by any earlier attempt are cleared first, so only this attempt's
            // outcome is shown.
            ConnectError = null;
            SuccessStatus = null;
            
            YesNoSimpleModalDialog dialog = new YesNoSimpleModalDialog
            {
                Title = "ПОДТВЕРЖДЕНИE ОПЕРАЦИИ",
                MainText = "Вы действительно хотите перезагрузить сервер аналитики?",
            };

            bool reboot = await MaterialDesignDialogHelper.ShowDialog<bool>(dialog);
            
            // Declining the dialog skips the rest of the method; the finally block still resets
            // the busy flags.
            if (reboot)
            {
                ServerData serverData = Model.Data.ActiveServer.Data;
            
                Uri serviceUri = GetServerUri(serverData);

                bool result = await RebootServerAsync(serviceUri);

                if (result)
                    SuccessStatus = "Команда успешно отправлена";
                else
                {
                    // If RebootServerAsync already set an error, that message is kept and the
                    // method returns here, staying on this screen instead of navigating away.
                    if (!string.IsNullOrWhiteSpace(ConnectError))
                        return;

                    ConnectError = "Ошибка обработки данных";
                }
                
                // Reached after success or after the generic error message is set, so both of
                // these paths return to the server list.
                NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(Model, ViewContainer);
            }
        }
        finally
        {
            _isAction = false;
            IsConnect = false;
        }
    }

    private void ExportConfiguration()
    {
        if (TrySelectFile(Model.Data.ActiveServer.Data.Name, () => new SaveFileDialog(), out string filePath))
        {
            NavigationManager.NavigateTo<ExportConfigurationView, ExportConfigurationViewModel, ImportExportConfigurationConstructorArgs>(
                new ImportExportConfigurationConstructorArgs(Model, filePath), ViewContainer, _httpService
            );
        }
    }

    private void ImportConfiguration()
    {
        if (TrySelectFile(Model.Data.ActiveServer.Data.Name, () => new OpenFileDialog(), out string filePath))
        {
            // Navigation goes through the current thread's dispatcher with a synchronous Invoke,
            // whereas export navigates directly.
            Dispatcher.CurrentDispatcher.Invoke(() =>
                NavigationManager.NavigateTo<ImportConfigurationView, ImportConfigurationViewModel, ImportExportConfigurationConstructorArgs>(
                    new ImportExportConfigurationConstructorArgs(Model, filePath), ViewContainer, _httpService
                )
            );
        }
    }

    /// <summary>
    /// Pre-fills the dialog with a name built from the server name and a .json filter; for example,
    /// server "Main" suggests "Main configuration".
    /// </summary>
    private bool TrySelectFile(string serverName, Func<FileDialog> createFileDialog, out string filePath)
    {
        FileDialog saveDialog = createFileDialog();

        saveDialog.FileName = serverName + " configuration";
        saveDialog.DefaultExt = ".json";
        saveDialog.Filter = "Text documents (.json)|*.json";
                    
        var result = saveDialog.ShowDialog();
        // FileName is copied to filePath even when the user cancels, so callers must rely on the
        // return value.
        filePath = saveDialog.FileName;
        // ShowDialog returns bool?, and both false and null count as no selection.
        return result == true;
    }

    protected override void Back()
    {
        base.Back();
        
        // After the base handling, going back always leads to the main configuration screen.
        NavigationManager.NavigateTo<ConfigMain, ConfigMainViewModel, DataModel>(Model, ViewContainer, _httpService);
    }
}
