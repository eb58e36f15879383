using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

/// <summary>
/// The active server's database: its connection (checked and saved on the server) and the way to
/// the face database and the alarm rules for codes, gestures and class counting, which come back here. Back goes to the server's page.
/// </summary>
public sealed class StorageSettingsViewModel : HttpServiceViewModel<StorageSettingsView, DataModel>
{
    public StorageSettingsViewModel(AnalyticServiceHttp httpService)
        : base(httpService)
    {
        CheckConnectionCommand = new CommandHandler(CheckConnection);
        SaveChangesCommand = new CommandHandler(SaveChanges);
        PersonStorageCommand = new CommandHandler(() =>
        {
            Dispose();
            NavigationManager.NavigateTo<PersonStorageSettings, PersonStorageSettingsViewModel, DataModel>(Model, ViewContainer, _httpService);
        });
        CodesCommand = new CommandHandler(Open<EditCodesSettingsView, EditCodesSettingsViewModel>);
        GesturesCommand = new CommandHandler(Open<EditGesturesSettingsView, EditGesturesSettingsViewModel>);
        ClassCountingCommand = new CommandHandler(Open<EditClassCountingSettingsView, EditClassCountingSettingsViewModel>);
    }

    private ServerData Server => Model.Data.ActiveServer!.Data;

    public StorageConnectionSettings? Connection => Server.StorageConfiguration?.Connection;

    public ICommand CheckConnectionCommand { get; }
    public ICommand SaveChangesCommand { get; }
    public ICommand PersonStorageCommand { get; }
    public ICommand CodesCommand { get; }
    public ICommand GesturesCommand { get; }
    public ICommand ClassCountingCommand { get; }

    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();
        OnPropertyChanged(nameof(Connection));
    }

    private async void CheckConnection()
    {
        if (Connection is null) return;
        ConnectError = null;
        SuccessStatus = null;
        IsConnect = true;
        var exception = await CheckDBConnectionAsync(GetServerUri(Server), Connection, CancellationToken.None);
        if (exception is null && string.IsNullOrWhiteSpace(ConnectError))
            SuccessStatus = "Соединение с базой данных установлено";
        else if (string.IsNullOrWhiteSpace(ConnectError))
            ConnectError = "Соединение с базой данных установлено не было: " + exception!.Message;
        IsConnect = false;
    }

    private async void SaveChanges()
    {
        if (Server.StorageConfiguration is null) return;
        ConnectError = null;
        SuccessStatus = null;
        IsConnect = true;
        if (await UpdateStorageSettingsAsync(GetServerUri(Server), Server.StorageConfiguration) && string.IsNullOrWhiteSpace(ConnectError))
        {
            Model.Save();
            SuccessStatus = "Изменения успешно сохранены";
        }
        else if (string.IsNullOrWhiteSpace(ConnectError))
            ConnectError = "Ошибка обработки данных";
        IsConnect = false;
    }

    private void Open<TView, TViewModel>()
        where TView : System.Windows.FrameworkElement, new()
        where TViewModel : ViewModelFullBase<TView, DataModel>
    {
        Dispose();
        NavigationManager.NavigateTo<TView, TViewModel, DataModel>(Model, ViewContainer, _httpService);
    }

    protected override void Back()
    {
        base.Back();
        NavigationManager.NavigateTo<ConfigMain, ConfigMainViewModel, DataModel>(Model, ViewContainer, _httpService);
    }
}
