using System.Windows.Input;
using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules.ChannelSource;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK.Http;
using RendaTra;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

public class EditChannelCamera3DSourceViewModel : HttpServiceViewModel<EditChannelCamera3DSourceView, DataModel>
{
    private IVideoControllerManager _videoController;
    private IDebugModeController _debugModeController;
    private string _address;
    private string _login;
    private string _password;
    private bool _isCanDebugMode;
    private Action _changeSource;
    private Action<bool> _selectedChanelChanged;
    private Action<bool> _changeDebugMode;
    private ISaveSettingsProvider _saveSettingsProvider;
    
    public IVisualConnector VisualConnector { get; private set; }

    public string Address
    {
        get => _address;
        set => RaisePropertyChanged(ref _address, value);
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

    public bool IsCanDebugMode
    {
        get => _isCanDebugMode;
        set
        {
            if (Equals(_isCanDebugMode, value)) return;
            _isCanDebugMode = value;
            OnPropertyChanged(nameof(IsCanDebugMode));
            // Runs only when the value actually changes, and after the change notification, so the
            // callback always receives the new value.
            _changeDebugMode?.Invoke(IsCanDebugMode);
        }
    }

    public ICommand StartConnectCommand { get; set; }

    private ChannelInfo ChannelInfo { get; set; }

    private readonly object _locker = new object();
    /// <summary>
    /// Gate for the restart in OnPropertyChanged. It stays true so user edits restart the player,
    /// and is set false only around writes the code makes itself.
    /// </summary>
    private bool _isMustDisconnect = true;

    public EditChannelCamera3DSourceViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        StartConnectCommand = new RelayCommand(StartConnect);
    }

    private void StartConnect()
    {
        var uri = ConstructUriBuilder(_address, _login, _password);

        // While a WebSocket stream is in use the command builds the URI but leaves the controller
        // untouched.
        if (!_videoController.WebSocketStreamUse)
        {
            _videoController.Initialize(uri);
            _videoController.IsPause = false;
        }
    }
    
    private void Initialize()
    {
        var source = ChannelInfo.AnalyticsChannel.Source;

        // An empty source only sets a status and returns, since new Uri below throws on an
        // empty or null string.
        if (string.IsNullOrWhiteSpace(source))
        {
            VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
            return;
        }

        var uri = ConstructUriBuilder(new Uri(source));
        // Cleared so the three assignments below only load the fields and do not stop the player
        // or rewrite the source.
        _isMustDisconnect = false;

        // The default port is hidden from the user, e.g. "cam:554" shows as "cam", while
        // "cam:8554" keeps its port through Authority.
        Address = uri.Port == 554 ? uri.Host : uri.Authority;
        Login = uri.GetUsername();
        Password = uri.GetPassword();
        
        _isMustDisconnect = true;

        _saveSettingsProvider.IsSaveBtnEnabled = true;
        
        _changeSource.Invoke();
        // Passes false, so debug mode is allowed only if the loaded source still equals the
        // original.
        UpdateWebSocketButtonState(false);
    }

    public override void Dispose()
    {
        // Pairs with the subscription in OnParameterInitialized; without it the provider would
        // keep calling into a disposed model.
        _saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
        
        base.Dispose();
    }

    protected override void OnParameterInitialized()
    {
        // The cast throws InvalidCastException unless Parameter is exactly this nested tuple; the
        // last two items of the inner tuple are discarded.
        var (channelInfo, saveSettingsProvider, changeSource, selectedChanelChanged, changeDebugMode,  
            videoController, visualConnector, (debugModeController, _, _)) =
            ((ChannelInfo, ISaveSettingsProvider, Action, Action<bool>, Action<bool>, IVideoControllerManager, IVisualConnector, (IDebugModeController, ServerConnectManager, Action<bool>)))Parameter;

        ChannelInfo = channelInfo;
        
        _saveSettingsProvider = saveSettingsProvider;
        _saveSettingsProvider.SaveSettings += SaveSettingsProviderOnSaveSettings;
        
        _changeSource = changeSource;
        _selectedChanelChanged = selectedChanelChanged;
        _changeDebugMode = changeDebugMode;
        _videoController = videoController;
        _videoController.TryUpdate3DState(true);
        VisualConnector = visualConnector;
        _debugModeController = debugModeController;
        
        // Must run last, because Initialize uses VisualConnector, _saveSettingsProvider and
        // _changeSource assigned above.
        Initialize();
    }

    private void SaveSettingsProviderOnSaveSettings(object sender, EventArgs e)
    {
        UpdateWebSocketButtonState(true);
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(Login):
            case nameof(Password):
            case nameof(Address):
                
                if (_isMustDisconnect)
                {
                    // Restart order: stop playback, switch off the 3D state, clear the picture,
                    // write the new source, then recompute whether debug mode is allowed.
                    lock (_locker)
                    {
                        _videoController.StopPlayer();
                        _videoController.TryUpdate3DState(false);
                        ClearVisual();
                        SetSource();
                        UpdateWebSocketButtonState(false);
                    }   
                }
                
                break;
        }
    }
    
    private void SetSource()
    {
        try
        {
            // Blocks reentrant restarts while _changeSource runs; the finally restores the gate
            // even if building the URI throws.
            _isMustDisconnect = false;
            
            try
            {
                var value = ConstructUriBuilder(_address, _login, _password).ToString();
                ChannelInfo.AnalyticsChannel.Source = value;
                
                _changeSource.Invoke();
            }
            finally
            {
                _isMustDisconnect = true;
            }
            
            var source = ChannelInfo?.AnalyticsChannel?.GetChannelOriginal();
      
            if (!string.IsNullOrEmpty(source?.Source))
            {
                // Tells the owner whether the edited source matches the original, e.g. retyping
                // the original address reports true again.
                var isSelected = ChannelInfo.AnalyticsChannel.Source == source.Source;
                _selectedChanelChanged.Invoke(isSelected);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// afterSave is true after a save, when debug mode is allowed even though the source differs from
    /// the original; otherwise the current source must equal the original and the channel must be
    /// enabled.
    /// </summary>
    private void UpdateWebSocketButtonState(bool afterSave)
    {
        // A missing channel disables debug mode before returning.
        if(ChannelInfo?.AnalyticsChannel == null)
            IsCanDebugMode = false;
        
        if(ChannelInfo?.AnalyticsChannel == null)
            return;
        
        var original = ChannelInfo.AnalyticsChannel?.GetChannelOriginal();

        IsCanDebugMode = !string.IsNullOrEmpty(original?.Source) && ChannelInfo.AnalyticsChannel.IsEnabled &&
                         (afterSave || original.Source == ChannelInfo.AnalyticsChannel.Source);
    }

    private void ClearVisual()
    {
        // Only when no WebSocket stream is used and the dominating video reports false.
        if (!_videoController.WebSocketStreamUse && _videoController.DominationVideoConnected == false)
        {
            VisualConnector.StopMainVideo();
            VisualConnector.ChangeStatus(ConnectionStatusType.Ok, "");
        }
    }
    
    private static Uri ConstructUriBuilder(string address, string login = null, string password = null)
    {
        var builder = $"camera3d://{address}/ch0/live";

        // Credentials are escaped, so login "a b" becomes "a%20b". A missing half becomes empty,
        // so only a password gives ":secret@".
        if (!string.IsNullOrEmpty(login) ||
            !string.IsNullOrEmpty(password))
            builder = $"camera3d://{Uri.EscapeDataString(login ?? string.Empty)}:{Uri.EscapeDataString(password ?? string.Empty)}@{address}/ch0/live";

        if (Uri.TryCreate(builder, UriKind.RelativeOrAbsolute, out var uri))
        {
            // The parsed text goes through the Uri overload, which adds the default port.
            return ConstructUriBuilder(uri);
        }

        // Fallback when the built text does not parse; this throws if address is not an absolute
        // URI either.
        return new Uri(address);
    }

    private static Uri ConstructUriBuilder(Uri uri)
    {
        var host = uri.Host;
        // A port of 0 or -1 falls back to 554.
        var port = (ushort)(uri.Port > 0 ? uri.Port : 554);
        var userInfo = uri.UserInfo;
        // Keeps the user info exactly as it appears in the parsed URI, so escaped credentials stay
        // escaped.
        if (string.IsNullOrWhiteSpace(userInfo))
            return new($"{uri.Scheme}://{host}:{port}{uri.AbsolutePath}");
        return new($"{uri.Scheme}://{userInfo}@{host}:{port}{uri.AbsolutePath}");
    }
}
