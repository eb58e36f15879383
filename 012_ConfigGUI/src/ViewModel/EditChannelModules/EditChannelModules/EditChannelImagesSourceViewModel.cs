using System.Windows.Input;
using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules.ChannelSource;
using ConfigGUI.ViewModel.Base;
using GongSolutions.Wpf.DragDrop.DragFilters;
using TelreRex.Analytics.SDK.Http;
using Application = System.Windows.Forms.Application;
using DragDrop = GongSolutions.Wpf.DragDrop.DragDrop;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

public class EditChannelImagesSourceViewModel : HttpServiceViewModel<EditChannelImagesSource, DataModel>
{
    private IVideoControllerManager _videoController;
    private IDebugModeController _debugModeController;
    private string _directoryPath;
    private string _directoryLocalPath;
    private bool _isCanChangeDirectory;
    private bool _isCanDebugMode;
    private Action _changeSource;
    private Action<bool> _selectedChanelChanged;
    private Action<bool> _changeDebugMode;
    private ISaveSettingsProvider _saveSettingsProvider;
    
    public IVisualConnector VisualConnector { get; private set; }
    
    /// <summary>
    /// Chooses the scheme prefix and is read each time SchemePrefix is evaluated, so changing it
    /// affects only later path updates.
    /// </summary>
    public bool Is3DSource { get; set; }

    public string DirectoryPath
    {
        get => _directoryPath;
        set
        {
            if (Equals(_directoryPath, value)) return;
            _directoryPath = value;
            // Disables further directory changes until the restart in OnPropertyChanged turns this
            // back on.
            IsCanChangeDirectory = false;
            OnPropertyChanged(nameof(DirectoryPath));
        }
    }

    public string DirectoryLocalPath
    {
        get => _directoryLocalPath;
        set
        {
            if (Equals(_directoryLocalPath, value)) return;
            _directoryLocalPath = value;
            OnPropertyChanged(nameof(DirectoryLocalPath));
        }
    }

    public ICommand SelectDirectoryCommand { get; set; }
    
    public bool IsCanChangeDirectory
    {
        get => _isCanChangeDirectory;
        private set => RaisePropertyChanged(ref _isCanChangeDirectory, value);
    }
    
    public bool IsCanDebugMode
    {
        get => _isCanDebugMode;
        set
        {
            if (Equals(_isCanDebugMode, value)) return;
            _isCanDebugMode = value;
            OnPropertyChanged(nameof(IsCanDebugMode));
            _changeDebugMode?.Invoke(IsCanDebugMode);
        }
    }

    private ChannelInfo ChannelInfo { get; set; }

    private readonly object _locker = new object();

    public EditChannelImagesSourceViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        // Assigns the field directly, so no change notification is raised here.
        _isCanChangeDirectory = true;
    }

    private void SelectFileDialog()
    {
        using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
        {
            if (!string.IsNullOrEmpty(DirectoryLocalPath))
            {
                folderBrowserDialog.SelectedPath = DirectoryLocalPath;
            }

            folderBrowserDialog.ShowNewFolderButton = true;

            var result = folderBrowserDialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                DirectoryPath = SchemePrefix + folderBrowserDialog.SelectedPath.Replace("%", "%25").Replace("#", "%23").Replace("\\", "/");
            }
        }
    }

    private void Initialize()
    {
        var source = ChannelInfo.AnalyticsChannel.Source;

        // Unlike the view-load pass, this enables saving and notifies the owner before the source
        // is checked, so both also happen when the source is empty.
        _saveSettingsProvider.IsSaveBtnEnabled = true;
        
        _changeSource.Invoke();

        if (!string.IsNullOrWhiteSpace(source))
        {
            var uri = new Uri(source);
            // A new local path raises the handler that rebuilds DirectoryPath from it, which
            // restarts the player.
            DirectoryLocalPath = uri.LocalPath;
            // Restores the URI exactly as stored; when it equals the rebuilt value the setter
            // returns without a second restart.
            DirectoryPath = uri.OriginalString;
        }

        SelectDirectoryCommand =
            new Config.GUI.Helpers.Wpf.CommandHandler(SelectFileDialog, () => true);
        
        // Loads the source again once the view is loaded; Dispose removes this handler.
        View.Loaded += View_Loaded;
    }

    private void View_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        var source = ChannelInfo.AnalyticsChannel.Source;

        if (string.IsNullOrWhiteSpace(source))
        {
            VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
            return;
        }

        // Throws UriFormatException when the stored source is not an absolute URI.
        var uri = new Uri(source);
        DirectoryLocalPath = uri.LocalPath;
        DirectoryPath = uri.OriginalString;
    }

    public override void Dispose()
    {
        _saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;
        View.Loaded -= View_Loaded;

        base.Dispose();
    }

    protected override void OnParameterInitialized()
    {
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
        VisualConnector = visualConnector;
        _debugModeController = debugModeController;
        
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
            case nameof(DirectoryPath):
                // Same order as the file source: stop playback, clear, reinitialise unless a
                // WebSocket stream is used, store the source, resume playback, recompute debug
                // mode, then re-enable changes.
                lock (_locker)
                {
                    _videoController.StopPlayer();

                    ClearVisual();

                    var uri = ConstructUriBuilder();

                    if (!_videoController.WebSocketStreamUse)
                    {
                        _videoController.Initialize(uri);
                    }

                    SetSource();

                    if (!_videoController.WebSocketStreamUse)
                    {
                        _videoController.IsPause = false;
                    }

                    UpdateWebSocketButtonState(false);
                    IsCanChangeDirectory = true;
                    // Setting the local path raises the DirectoryLocalPath case below. The rebuilt
                    // DirectoryPath then usually equals the current value, and the setter's
                    // equality check ends the cycle.
                    DirectoryLocalPath = uri.LocalPath;
                }
                break;
            case nameof(DirectoryLocalPath):
                DirectoryPath = SchemePrefix + DirectoryLocalPath.Replace("%", "%25").Replace("#", "%23").Replace("\\", "/");
                break;
        }
    }
    
    private void SetSource()
    {
        try
        {
            // Stores the URI text as built, keeping the escapes added when the path was formed.
            var value = ConstructUriBuilder().OriginalString;
            ChannelInfo.AnalyticsChannel.Source = value;
            
            _changeSource.Invoke();
            
            var source = ChannelInfo?.AnalyticsChannel?.GetChannelOriginal();
            
            if (!string.IsNullOrEmpty(source?.Source))
            {
                var isSelected = ChannelInfo?.AnalyticsChannel?.Source == source.Source;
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
    /// Same rule as the other source editors: false without a channel or an original source;
    /// otherwise the channel must be enabled, and either a save just happened or the source equals
    /// the original.
    /// </summary>
    public void UpdateWebSocketButtonState(bool afterSave)
    {
        if (ChannelInfo == null)
            IsCanDebugMode = false;
        
        if (ChannelInfo?.AnalyticsChannel == null)
            IsCanDebugMode = false;

        if (ChannelInfo?.AnalyticsChannel != null)
        {
            var original = ChannelInfo?.AnalyticsChannel?.GetChannelOriginal();
            
            if(string.IsNullOrEmpty(original.Source))
                IsCanDebugMode = false;
            else
                IsCanDebugMode = ChannelInfo.AnalyticsChannel.IsEnabled && 
                                 (afterSave || original.Source == ChannelInfo?.AnalyticsChannel.Source);
        }
    }
    
    private void ClearVisual()
    {
        // A dominating-video state with no value leaves the picture as it is; only an explicit
        // false clears it.
        if (!_videoController.WebSocketStreamUse &&
            (_videoController.DominationVideoConnected.HasValue) && !_videoController.DominationVideoConnected.Value)
        {
            VisualConnector.StopMainVideo();
            VisualConnector.ChangeStatus(ConnectionStatusType.Ok, "");
        }
    }

    private Uri ConstructUriBuilder()
    {
        // Throws UriFormatException when DirectoryPath is not an absolute URI.
        return new Uri(DirectoryPath);
    }

    public string SchemePrefix =>
        Is3DSource ? "images3d:///" : "images:///";
}
