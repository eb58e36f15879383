/*
 * Edits a server's integration settings, namely the Parsec fields, Kafka event output and license
 * server settings. Values are loaded from the active server's cached data and saved through the
 * HTTP service. Initialize runs once the model is set: it copies the cached configuration into
 * string-bound fields and picks the Kafka editing mode from the server's API version.
 * SaveChangesAsync validates the fields and sends the Parsec, Kafka and license saves. Only when
 * all of them succeed does it write the new configuration back into the cached ServerData. Reboot
 * asks for confirmation, sends a reboot request and navigates to the ManageServers view, and both
 * actions share the _isAction flag and IsConnect.
 */
using System.Windows.Input;
using ConfigGUI.Model.Data;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.Resources.Dialog;
using ConfigGUI.Utils;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;

namespace ConfigGUI.ViewModel;

public sealed class
    IntegrationViewModel
    : HttpServiceViewModel<Integrations, Model.Data.DataModel>
{
    private bool _isEnabled;
    private string? _userName;
    private string? _password;
    private string? _listenPort;
    private string? _parsecHost;
    private string? _parsecPort;
    private string? _parsecUserName;
    private string? _parsecPassword;
    private string? _parsecAutoHost;
    private string? _parsecAutoPort;
    private bool _settingsChanged;
    private bool _kafkaSupported;
    private bool _isCanEnableKafkaService;
    /// <summary>
    /// Set while SaveChangesAsync or Reboot runs so that neither starts again meanwhile; cleared in
    /// their finally blocks.
    /// </summary>
    private bool _isAction;
        
    /// <summary>
    /// Read on every access, so it follows whatever ActiveServer currently holds.
    /// </summary>
    private ServerData Server => Model.Data.ActiveServer!.Data;

    public bool IsEnabled
    {
        get => _isEnabled;
        set => RaisePropertyChanged(ref _isEnabled, value);
    }

    public string? UserName
    {
        get => _userName;
        set => RaisePropertyChanged(ref _userName, value);
    }

    public string? Password
    {
        get => _password;
        set => RaisePropertyChanged(ref _password, value);
    }

    public string? ListenPort
    {
        get => _listenPort;
        set => RaisePropertyChanged(ref _listenPort, value);
    }

    public string? ParsecHost
    {
        get => _parsecHost;
        set => RaisePropertyChanged(ref _parsecHost, value);
    }

    public string? ParsecPort
    {
        get => _parsecPort;
        set => RaisePropertyChanged(ref _parsecPort, value);
    }

    public string? ParsecUserName
    {
        get => _parsecUserName;
        set => RaisePropertyChanged(ref _parsecUserName, value);
    }

    public string? ParsecPassword
    {
        get => _parsecPassword;
        set => RaisePropertyChanged(ref _parsecPassword, value);
    }

    public string? ParsecAutoHost
    {
        get => _parsecAutoHost;
        set => RaisePropertyChanged(ref _parsecAutoHost, value);
    }

    public string? ParsecAutoPort
    {
        get => _parsecAutoPort;
        set => RaisePropertyChanged(ref _parsecAutoPort, value);
    }

    public bool SettingsChanged
    {
        get => _settingsChanged;
        set => RaisePropertyChanged(ref _settingsChanged, value);
    }

    public bool KafkaSupported
    {
        get => _kafkaSupported;
        set => RaisePropertyChanged(ref _kafkaSupported, value);
    }

    public bool IsCanEnableKafkaService
    {
        get => _isCanEnableKafkaService;
        set => RaisePropertyChanged(ref _isCanEnableKafkaService, value);
    }

    public ICommand SaveChangesCommand { get; }

    public ICommand RebootCommand { get; }

    public KafkaSettingsViewModel KafkaSettingsViewModel { get; }

    public AlprCoreLicenseSettingsViewModel AlprCoreLicenseSettingsViewModel { get; private set; }

    /// <summary>
    /// AlprCoreLicenseSettingsViewModel is not created here but in Initialize.
    /// </summary>
    public IntegrationViewModel(AnalyticServiceHttp httpService)
        : base(httpService)
    {
        SaveChangesCommand = new CommandHandler(SaveChangesAsync);
        RebootCommand = new CommandHandler(Reboot);
        KafkaSettingsViewModel = new KafkaSettingsViewModel();
    }
    
    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();
        Initialize();
    }

    private void Initialize()
    {
        // Without a Parsec configuration nothing is loaded, including the Kafka fields, and the
        // license settings view model is not created.
        if (Server.ParsecConfiguration == null)
            return;
            
        
        IsEnabled = Server.ParsecConfiguration.IsEnabled;
        UserName = Server.ParsecConfiguration.Username;
        Password = Server.ParsecConfiguration.Password;
        // Ports are held as strings for text binding and parsed back in
        // ConstructSdkParsecSettings.
        ListenPort = Convert.ToString(Server.ParsecConfiguration.ListenPort);
        ParsecHost = Server.ParsecConfiguration.ParsecHost;
        ParsecPort = Convert.ToString(Server.ParsecConfiguration.ParsecPort);
        ParsecUserName = Server.ParsecConfiguration.ParsecUserName;
        ParsecPassword = Server.ParsecConfiguration.ParsecPassword;
        ParsecAutoHost = Server.ParsecConfiguration.ParsecAutoHost;
        ParsecAutoPort = Convert.ToString(Server.ParsecConfiguration.ParsecAutoPort);
        // If the API version is missing or cannot be parsed, both Kafka flags keep their current
        // values, which are false on first load.
        if (Version.TryParse(Model.Data.ActiveServer!.Data.ServerInfo.ApiVersion ?? string.Empty, out Version? apiVersion))
        {
            KafkaSupported = ServerFeatures.IsKafkaSettingsSupported(apiVersion);
            IsCanEnableKafkaService = ServerFeatures.IsKafkaServiceCanEnable(apiVersion);
        }
            
        if (KafkaSupported)
        {
            // When Kafka settings are supported but the service cannot be enabled, the raw broker
            // string and topic are edited as they are.
            if (!IsCanEnableKafkaService)
            {
                KafkaSettingsViewModel.Brokers = Server.KafkaConfiguration.Url;
                KafkaSettingsViewModel.TopicName = Server.KafkaConfiguration.Topic;
            }
            else
            {
                KafkaSettingsViewModel.IsEnabled = Server.KafkaConfiguration?.IsEnabled == true;
                var kafkaUrl = Server.KafkaConfiguration?.Url;
                if (!string.IsNullOrEmpty(kafkaUrl))
                {
                    // Example: "kafka.local:9093" splits into host "kafka.local" and port "9093".
                    // A value with no ':' gives one part, which becomes the host and leaves Port
                    // as it was. A value with more than one ':' sets neither.
                    var split = kafkaUrl.Split(':');
                    if (split.Length == 2)
                    {
                        KafkaSettingsViewModel.Host = split[0];
                        KafkaSettingsViewModel.Port = split[1];
                    }

                    if (split.Length == 1)
                    {
                        KafkaSettingsViewModel.Host = string.Empty;
                        int lastIndex = kafkaUrl.LastIndexOf(':');
                        if (lastIndex == 0)
                            KafkaSettingsViewModel.Port = split[0];
                        if (lastIndex == kafkaUrl.Length - 1)
                            KafkaSettingsViewModel.Host = split[0];
                        if(lastIndex == -1)
                        {
                            KafkaSettingsViewModel.Host = split[0];
                        }
                    }
                }
                else
                {
                    // An empty or missing URL shows a blank host with port 9093 prefilled.
                    KafkaSettingsViewModel.Host = string.Empty;
                    KafkaSettingsViewModel.Port = "9093";
                }

                // A missing topic defaults to analytics_events.
                KafkaSettingsViewModel.TopicName = Server.KafkaConfiguration?.Topic ?? "analytics_events";
            }
        }
        // The license view model gets the same HTTP service and the same Model instance as this
        // screen.
        AlprCoreLicenseSettingsViewModel = new AlprCoreLicenseSettingsViewModel(_httpService);
        AlprCoreLicenseSettingsViewModel.Model = Model;
    }

    private async void SaveChangesAsync()
    {
        try
        {
            if (_isAction) return;
            _isAction = true;
            ConnectError = null;
            SuccessStatus = null;
            // IsConnect stays true until the finally block, including when validation fails and
            // the method returns.
            IsConnect = true;
            // Validation stops at the first failing field and leaves that field's message in
            // ConnectError.
            if (!ValidateValues())
                return;

            var server = Model.Data.ActiveServer!.Data;
            var serviceUri = GetServerUri(server);
                
            var parsecSettings = ConstructSdkParsecSettings();
            // The saves below are combined with &=, which does not short-circuit on bools, so the
            // Kafka and license saves are still sent after an earlier failure.
            bool saveResult = await SetParsecSettingsAsync(serviceUri, parsecSettings);

            var kafkaConfiguration = ConstructSdkKafkaSettings();
            if (KafkaSupported)
            {
                try
                {
                    // A null result counts as failure; a KafkaSettingsErrorException instead puts
                    // its message in ConnectError, which also blocks the success branch below.
                    saveResult &= await SetKafkaSettingsAsync(serviceUri, kafkaConfiguration) != null;
                }
                catch (KafkaSettingsErrorException e)
                {
                    ConnectError = e.Message;
                }
            }

            saveResult &= await AlprCoreLicenseSettingsViewModel.SaveLicenseServerSettingsAsync();

            // The cached ServerData changes only when every save succeeded and no error was set; a
            // partial failure leaves the cached configuration as it was.
            if (saveResult && string.IsNullOrWhiteSpace(ConnectError))
            {
                Server.ParsecConfiguration = parsecSettings;
                Server.KafkaConfiguration = kafkaConfiguration;
                SuccessStatus = "Изменения успешно сохранены";
                SettingsChanged = true;
            }
            else if (string.IsNullOrWhiteSpace(ConnectError))
                ConnectError = "Ошибка обработки данных на сервере";
        }
        finally
        {
            _isAction = false;
            IsConnect = false;
        }
    }

    private ParsecSettings ConstructSdkParsecSettings()
    {
        // Convert.ToInt32 turns a null port string into 0; non-numeric text is rejected earlier by
        // CheckPortValue.
        return new ParsecSettings(
            IsEnabled,
            UserName,
            Password,
            Convert.ToInt32(ListenPort),
            ParsecHost,
            Convert.ToInt32(ParsecPort),
            ParsecUserName,
            ParsecPassword,
            ParsecAutoHost,
            Convert.ToInt32(ParsecAutoPort));
    }

    private KafkaConfiguration ConstructSdkKafkaSettings()
    {
        if (IsCanEnableKafkaService)
        {
            // Example: host "h" and port "9093" give "h:9093", both empty give ":", which is
            // stored as an empty string, and host "h" with an empty port gives "h:".
            string newKafkaUrl = KafkaSettingsViewModel.Host + ":" + KafkaSettingsViewModel.Port;
            if (newKafkaUrl == ":")
                newKafkaUrl = "";
            return new KafkaConfiguration(KafkaSettingsViewModel.IsEnabled, newKafkaUrl, KafkaSettingsViewModel.TopicName);
        }
        // Without service enabling, the enabled flag is sent as null and the brokers text is sent
        // unchanged.
        return new KafkaConfiguration(null, KafkaSettingsViewModel.Brokers, KafkaSettingsViewModel.TopicName);
    }

    private bool ValidateValues()
    {
        // Checks run in a fixed order: integration ports, Parsec hosts, the license host and port,
        // then Kafka, and only the first failure's message is kept.
        if (!CheckPortValue(
            ListenPort,
            "Порт сервиса интеграции указан неверно",
            "Порт сервиса интеграции не входит в установленные границы"))
            return false;

        if (!CheckPortValue(
            ParsecPort,
            "Порт Parsec указан неверно",
            "Порт Parsec не входит в установленные границы"))
            return false;

        if (!CheckPortValue(
            ParsecAutoPort,
            "Порт Parsec Авто указан неверно",
            "Порт Parsec Авто не входит в установленные границы"))
            return false;

        if (!CheckHostName(ParsecHost, "Хост Parsec указан неверно") ||
            !CheckHostName(ParsecAutoHost, "Хост Parsec Авто указан неверно"))
            return false;

        if (!CheckHostName(AlprCoreLicenseSettingsViewModel.LicenseServerHost, "Введите IP адрес или доменное имя"))
            return false;

        if (AlprCoreLicenseSettingsViewModel.LicenseServerPort < 1)
        {
            ConnectError = "Введите значение от 1 до 65535";
            return false;
        }

        // Kafka fields are checked only when the service can be enabled. While it is enabled, host
        // and port must be valid; while it is disabled, each is checked only if filled in.
        if (KafkaSupported)
        {
            if (IsCanEnableKafkaService)
            {
                if (KafkaSettingsViewModel.IsEnabled)
                {
                    if(!ValidationHelper.HostValidationRegex.IsMatch(KafkaSettingsViewModel.Host))
                    {
                        ConnectError = "Хост Kafka указан неверно";
                        return false;
                    }
                    if (!ValidationHelper.IsValidPort(KafkaSettingsViewModel.Port))
                    {
                        ConnectError = "Порт Kafka указан неверно";
                        return false;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(KafkaSettingsViewModel.Host))
                    {
                        if (!ValidationHelper.HostValidationRegex.IsMatch(KafkaSettingsViewModel.Host))
                        {
                            ConnectError = "Хост Kafka указан неверно";
                            return false;
                        }
                    }
                    if (!string.IsNullOrEmpty(KafkaSettingsViewModel.Port))
                    {
                        if (!ValidationHelper.IsValidPort(KafkaSettingsViewModel.Port))
                        {
                            ConnectError = "Порт Kafka указан неверно";
                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }

    private bool CheckPortValue(string port, string parseError, string boundaryError)
    {
        // A null port passes: TryParse fails, but the null check skips the error, parsedPort is 0,
        // and 0 lies in the accepted 0–65535 range. Example: "abc" gives the parse error and
        // "70000" the boundary error.
        if (!Int32.TryParse(port, out int parsedPort) && port != null)
        {
            ConnectError = parseError;
            return false;
        }
            
        if (parsedPort < 0 || parsedPort > 65535)
        {
            ConnectError = boundaryError;
            return false;
        }

        return true;
    }

    private bool CheckHostName(string host, string error)
    {
        // Empty hosts and anything IPAddress.TryParse accepts pass at once; other text must be a
        // host name that Uri.CheckHostName recognises.
        if (!string.IsNullOrEmpty(host) && 
            !System.Net.IPAddress.TryParse(host, out var _))
        {
            switch (Uri.CheckHostName(host))
            {
                case UriHostNameType.Basic:
                case UriHostNameType.Dns:
                case UriHostNameType.IPv4:
                case UriHostNameType.IPv6:
                    break;
                case UriHostNameType.Unknown:
                    ConnectError = error;
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        return true;
    }

    private async void Reboot()
    {
        try
        {
            if (_isAction) return;
            _isAction = true;
            IsConnect = true;
            ConnectError = null;
            SuccessStatus = null;
            var yesNoSimpleModalDialog = new YesNoSimpleModalDialog
            {
                Title = "ПОДТВЕРЖДЕНИE ОПЕРАЦИИ",
                MainText = "Вы действительно хотите перезагрузить сервер аналитики?"
            };
            // Declining the dialog skips the request, and the finally block still resets the
            // flags.
            var reboot = await MaterialDesignDialogHelper.ShowDialog<bool>(yesNoSimpleModalDialog);

            if (reboot)
            {
                var server = Model.Data.ActiveServer!.Data;
                var serviceUri = GetServerUri(server);
                var result = await RebootServerAsync(serviceUri);
                if (result)
                    SuccessStatus = "Команда успешно отправлена";
                else
                {
                    // If the request already set ConnectError, the method returns and stays on
                    // this screen. Otherwise a generic error is set and the navigation below still
                    // happens.
                    if (!string.IsNullOrWhiteSpace(ConnectError))
                        return;
                    ConnectError = "Ошибка обработки данных";
                }

                NavigationManager.NavigateTo<View.ManageServers, ManageServersViewModel, Model.Data.DataModel>(
                    Model,
                    ViewContainer);
            }
        }
        finally
        {
            _isAction = false;
            IsConnect = false;
        }
    }

    protected override void Back()
    {
        base.Back();
        
        NavigationManager.NavigateTo<View.ConfigMain, ConfigMainViewModel, Model.Data.DataModel>(
            Model,
            ViewContainer,
            _httpService);
    }

    /// <summary>
    /// Get-only and never assigned here, so it is always null.
    /// </summary>
    public string? Error { get; }
}
