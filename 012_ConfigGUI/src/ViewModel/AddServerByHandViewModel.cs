/*
 * Backs a form for creating or editing an analytics server entry, holding host, port, login and
 * password as bound strings. OnParameterInitialized receives a (bool, AnalyticsServer) tuple that
 * picks the mode, then either fills in defaults or copies the existing server's values. Apply
 * either appends a new server to Model.Data.Servers or writes the fields back into the kept
 * server, and then saves the model. ApplyCommand applies the changes and returns to the server
 * list. Back also returns there, but first asks for confirmation unless an edit left every field
 * unchanged.
 */
#nullable enable

using System;
using System.Net;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.SDK.Http;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model.Data;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.View;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Utils;
using ConfigGUI.ViewModel.Base;

namespace ConfigGUI.ViewModel;

public sealed class AddServerByHandViewModel : NavigationViewModel<AddServerByHand, DataModel>
{
    /// <summary>
    /// Set only in edit mode. Apply writes into it, and Back compares the form fields against it.
    /// </summary>
    private                 AnalyticsServer _analyticsServer;
    private                 string          _title;
    private                 bool            _isEditMode;
    private                 string          _host;
    private                 string          _port;
    private                 string          _login;
    private                 string          _password;
    private                 string          _errorText;

    public string Title
    {
        get => _title;
        set => RaisePropertyChanged(ref _title, value);
    }

    public bool IsEditMode
    {
        get => _isEditMode;
        set => RaisePropertyChanged(ref _isEditMode, value);
    }

    public string Host
    {
        get => _host;
        set => RaisePropertyChanged(ref _host, value);
    }

    public string Port
    {
        get => _port;
        set => RaisePropertyChanged(ref _port, value);
    }

    public string Login
    {
        get => _login;
        set => RaisePropertyChanged(ref _login, value);
    }

    public string Password
    {
        get => _password;
        set => RaisePropertyChanged(ref _password, value);
    }

    public string ErrorText
    {
        get => _errorText;
        set => RaisePropertyChanged(ref _errorText, value);
    }
    
    public ICommand ApplyCommand { get; }
    
    public AddServerByHandViewModel()
    {
        ApplyCommand = new CommandHandler(ApplyAndBack);
    }
    
    /// <summary>
    /// The HTTP service argument is discarded, so this builds the object the same way as the
    /// parameterless constructor.
    /// </summary>
    public AddServerByHandViewModel(AnalyticServiceHttp _) : this() { }

    private void ApplyAndBack()
    {
        Apply();
        NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(Model, ViewContainer);
    }

    private void Apply()
    {
        // Any non-null error text blocks saving, yet both callers still navigate away afterwards.
        if (ErrorText != null)
            return;
            
        if (!IsEditMode)
        {
            // A parseable address is rewritten in IPAddress's canonical text, for example
            // 0:0:0:0:0:0:0:1 becomes ::1; any other text is only trimmed.
            Host = IPAddress.TryParse(Host, out var ip) 
                ? ip.ToString() 
                : Host.Trim();

            // Port must hold digits that fit a uint, because Convert.ToUInt32 parses it here and
            // again in edit mode.
            Model.Data.Servers.Add(new AnalyticsServer
            {
                Data = new ServerData
                {
                    Host      = Host,
                    Port      = Convert.ToUInt32(Port),
                    Login     = Login,
                    Password  = Password
                }
            });

            Model.Save();
            return;
        }

        // Edit mode changes the server object that was passed in as the parameter instead of
        // adding a new one.
        _analyticsServer.Data.Port     = Convert.ToUInt32(Port);
        _analyticsServer.Data.Host     = Host;
        _analyticsServer.Data.Login    = Login;
        _analyticsServer.Data.Password = Password;
        Model.Save();
    }
    
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == nameof(Host))
        {
            // The field is written directly, so the trim raises no second change notification.
            _host = _host.Trim();
        }
    }

    protected override async void Back()
    {
        // Base handling runs first. Navigation to the server list below happens on every path.
        base.Back();

        // Only an edit with all four fields unchanged skips the dialog. Port is compared as text,
        // so typing 05000 over a stored 5000 counts as a change. Creation always asks.
        if (IsEditMode &&
            _analyticsServer.Data.Host     == Host     &&
            _analyticsServer.Data.Port.ToString() == Port &&
            _analyticsServer.Data.Login    == Login    &&
            _analyticsServer.Data.Password == Password)
        {
            NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(Model, ViewContainer);
            return;
        }
        
        var yesNoModalDialog = new YesNoSimpleModalDialog
        {
            Title = IsEditMode ? "ПОДТВЕРЖДЕНИЕ СОХРАНЕНИЯ" : "ПОДТВЕРЖДЕНИЕ СОЗДАНИЯ СЕРВЕРА",
            MainText = IsEditMode ? "Настройки сервера были изменены. Сохранить настройки?" : "Сервер не был создан. Создать?"
        };

        // A yes answer runs Apply, which still skips saving while ErrorText is set. Either answer
        // then leads to the server list.
        var response = await MaterialDesignDialogHelper.ShowDialog<bool>(yesNoModalDialog);

        if (response)
            Apply();

        NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(Model, ViewContainer);
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
            
        // Parameter must be a (bool, AnalyticsServer) tuple, or the cast throws. When the flag is
        // false, the server part is ignored.
        var (toEdit, analyticsServer) = ((bool, AnalyticsServer))Parameter!;

        IsEditMode = toEdit;

        if (!IsEditMode)
        {
            // Create mode fills in defaults and leaves _analyticsServer unset.
            Login    = "admin";
            Password = "admin";
            Port     = "5000";
            Host     = "localhost";
            Title    = "Добавление сервера";
            return;
        }

        Title = "Редактирование сервера";
            
        _analyticsServer = analyticsServer;
        Host             = _analyticsServer.Data.Host;
        Port             = _analyticsServer.Data.Port.ToString();
        Login            = _analyticsServer.Data.Login;
        Password         = _analyticsServer.Data.Password;
    }
}
