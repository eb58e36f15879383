/*
 * Edits the active server's display name and pushes it to the server over HTTP. OnModelInitalized
 * seeds ServerName from the stored server. SaveChangesCommand runs Save, which validates the name,
 * writes it into the stored ServerInfo, and calls UpdateServerInfoAsync. On success it commits the
 * info to the model and saves; otherwise it puts the old name back and reports an error. Back asks
 * to save unsaved edits and stays on the page if that save reports an error.
 */
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

public sealed class CommonServerSettingsViewModel : HttpServiceViewModel<CommonServerSettings, DataModel>
{
    public CommonServerSettingsViewModel(AnalyticServiceHttp httpService)
        : base(httpService)
    {
        SaveChangesCommand = new CommandHandler(SaveChanges);
    }

    public string ServerName
    {
        get => _name;
        set
        {
            if (value == _name)
                return;

            _name = value;
            OnPropertyChanged();
        }
    }

    private ServerData Server => Model.Data.ActiveServer.Data;

    public ICommand SaveChangesCommand { get; }

    /// <summary>
    /// As an async void command handler, any exception from Save is raised on the synchronization
    /// context rather than returned to a caller.
    /// </summary>
    private async void SaveChanges()
    {
        await Save();
    }

    private async Task Save()
    {
        // _isAction blocks a second save while one is awaiting; because the flags are reset in
        // finally, the early return for a blank name also clears them.
        if (_isAction) return;
        try
        {
            _isAction = true;
            IsConnect = true;
            ConnectError = null;
            SuccessStatus = null;
            if (string.IsNullOrWhiteSpace(ServerName))
            {
                // A blank or whitespace name stops here with an upper-cased error, and no request
                // is sent.
                ConnectError = "Укажите имя сервера".ToUpperInvariant();
                return;
            }

            var serverData = Model.Data.ActiveServer.Data;
            var serviceUri = GetServerUri(serverData);

            // The old name must be read before CounstructServerInfo, which writes the new name
            // into this same object.
            var previousName = Server.ServerInfo.Name;
            var serverInfo = CounstructServerInfo();
            var saveResult = false;
            try
            {
                saveResult = await UpdateServerInfoAsync(serviceUri, serverInfo);
            }
            finally
            {
                // Runs even if the update throws, so the stored name is restored while the
                // exception still propagates.
                if (!saveResult || !string.IsNullOrWhiteSpace(ConnectError))
                    serverInfo.Name = previousName;
            }

            // A true result with ConnectError set still counts as a failure.
            if (saveResult && string.IsNullOrWhiteSpace(ConnectError))
            {
                Server.ServerInfo = serverInfo;
                Model.Data.ActiveServer.UpdateServerData(serverInfo);

                Model.Save();
                SuccessStatus = "Изменения успешно сохранены";
            }
            else if (string.IsNullOrWhiteSpace(ConnectError))
            {
                // A false result with no error message set gets this generic message.
                ConnectError = "Ошибка обработки данных";
            }
        }
        finally
        {
            _isAction = false;
            IsConnect = false;
        }
    }

    private ServerInfo CounstructServerInfo()
    {
        // Changes the stored ServerInfo in place; Save restores the previous name if the server
        // update fails.
        var info = Server.ServerInfo;

        info.Name = ServerName;
        return info;
    }


    /// <summary>
    /// Declining the dialog navigates away without saving; accepting and then getting a
    /// ConnectError returns early, leaving the user on this page.
    /// </summary>
    protected override async void Back()
    {
        base.Back();

        if (ServerName != Model.Data.ActiveServer.Data.Name)
        {
            var dialog = new Resources.Dialog.YesNoSimpleModalDialog
            {
                Title = "ПОДТВЕРЖДЕНИЕ СОХРАНЕНИЯ",
                MainText = "Настройки сервера были изменены. Сохранить настройки?"
            };
            var result = await Helpers.Wpf.MaterialDesignDialogHelper.ShowDialog<bool>(dialog);

            if (result)
            {
                await Save();
                if (!string.IsNullOrWhiteSpace(ConnectError))
                {
                    return;
                }
            }
        }

        NavigationManager.NavigateTo<ConfigMain, ConfigMainViewModel, DataModel>(Model, ViewContainer, _httpService);
    }

    private string _name;
    private bool _isAction;

    /// <summary>
    /// Seeding the field from the stored name means Back finds no difference until the user edits
    /// it.
    /// </summary>
    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();

        ServerName = Server.Name;
    }
}
