using System.Collections.Specialized;
using System.IO;
using System.Net.Http.Headers;
using System.Text;
using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using ConfigGUI.Services;
using ConfigGUI.View.EditChannelModules.ChannelSource;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

public class EditChannelFileSourceViewModel : HttpServiceViewModel<EditChannelFileSource, DataModel>
{
    private IVideoControllerManager _videoController;
    private IDebugModeController _debugModeController;
    private string _fileLocalPath;
    private string _filePath;
    private bool _isCanChangeFile;
    private bool _isCanDebugMode;
    private Action _changeSource;
    private Action<bool> _selectedChanelChanged;
    private Action<bool> _changeDebugMode;
    private ISaveSettingsProvider _saveSettingsProvider;
        /// <summary>
        /// These three mirror the query switches in FilePath, read by UpdateArguments and written
        /// through InverseFlag.
        /// </summary>
        private bool _debugFlag;
    private bool _loopFlag;
    private bool _systemTimeFlag;

    public IVisualConnector VisualConnector { get; private set; }
    public string FileLocalPath
    {
        get => _fileLocalPath;
        set
        {
            if (Equals(_fileLocalPath, value)) return;
            _fileLocalPath = value;
            OnPropertyChanged(nameof(FileLocalPath));
        }
    }

    public string FilePath
    {
        get => _filePath;
        set
        {
            if (Equals(_filePath, value)) return;
            _filePath = value;
            // Cleared before the notification so the file cannot be changed again while the
            // restart runs; OnPropertyChanged sets it back to true at the end.
            IsCanChangeFile = false;
            OnPropertyChanged(nameof(FilePath));
        }
    }

    public bool IsCanChangeFile
    {
        get => _isCanChangeFile;
        private set => RaisePropertyChanged(ref _isCanChangeFile, value);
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

            public bool DebugFlag
    {
        get => _debugFlag;
        private set => RaisePropertyChanged(ref _debugFlag, value);
    }

    public bool LoopFlag
    {
        get => _loopFlag;
        private set => RaisePropertyChanged(ref _loopFlag, value);
    }

    public bool SystemTimeFlag
    {
        get => _systemTimeFlag;
        private set => RaisePropertyChanged(ref _systemTimeFlag, value);
    }

    private ChannelInfo ChannelInfo { get; set; }

    /// <summary>
    /// The query keys for the three switches, shared by reading and writing so both use the same
    /// spelling.
    /// </summary>
    private static string SystemTimeArgument => "systemtime";

    private static string LoopArgument => "loop";

    private static string DebugArgument => "debug";

    public Config.GUI.Helpers.Wpf.CommandHandler SelectFileCommand { get; set; }

    public Config.GUI.Helpers.Wpf.CommandHandler SetLoopFlagCommand { get; set; }

    public Config.GUI.Helpers.Wpf.CommandHandler SetDebugFlagCommand { get; set; }

    public Config.GUI.Helpers.Wpf.CommandHandler SetSystemTimeFlagCommand { get; set; }

    private readonly object _locker = new object();

    public EditChannelFileSourceViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        // Starts true so the file can be picked before any path is set.
        IsCanChangeFile = true;
    }

    private void Initialize()
    {
        var source = ChannelInfo.AnalyticsChannel.Source;

        if (string.IsNullOrWhiteSpace(source))
        {
            VisualConnector.ChangeStatus(ConnectionStatusType.SourceNotSetup, "Источник не установлен");
            return;
        }

        // Throws when the source is not an absolute URI.
        var uri = new Uri(source);
        FileLocalPath = uri.LocalPath;
        // A new value raises the restart in OnPropertyChanged, which also re-reads the flags from
        // this URI.
        FilePath = uri.OriginalString;

        // Read explicitly as well, which also covers the case where FilePath already held this
        // value and no restart ran.
        UpdateArguments();

        // Each command's can-execute check always returns true.
        SelectFileCommand =
            new Config.GUI.Helpers.Wpf.CommandHandler(SelectFileDialog, () => true);
        SetLoopFlagCommand =
            new Config.GUI.Helpers.Wpf.CommandHandler(InverseLoopFlag, () => true);
        SetDebugFlagCommand =
            new Config.GUI.Helpers.Wpf.CommandHandler(InverseDebugFlag, () => true);
        SetSystemTimeFlagCommand =
            new Config.GUI.Helpers.Wpf.CommandHandler(InverseSystemFlag, () => true);

        _saveSettingsProvider.IsSaveBtnEnabled = true;

        _changeSource.Invoke();
    }

    private void InverseLoopFlag() => LoopFlag = InverseFlag(LoopArgument, LoopFlag);

    private void InverseDebugFlag() => DebugFlag = InverseFlag(DebugArgument, DebugFlag);

    private void InverseSystemFlag() =>
        SystemTimeFlag = InverseFlag(SystemTimeArgument, SystemTimeFlag);

    private bool _changesFromCheck;

    /// <summary>
    /// Example: LoopFlag false gives flag true and the query gets loop=true. The caller assigns the
    /// returned value to the property, and the finally resets the marker even when rewriting the
    /// URI throws.
    /// </summary>
    private bool InverseFlag(string argument, bool flag)
    {
        // Makes the FilePath change raised by UpdateQueryString skip UpdateArguments, because the
        // caller sets the flag itself.
        _changesFromCheck = true;

        try
        {
            flag = !flag;
            UpdateQueryString(argument, flag);

            return flag;
        }
        finally
        {
            _changesFromCheck = false;
        }
    }

    private void UpdateArguments()
    {
        try
        {
            // Missing switches and values that do not parse as true read as false. Any failure,
            // such as a non-absolute FilePath, is swallowed and keeps the previous flags.
            var queryString = new Uri(FilePath).Query;
            DebugFlag = ReadBool(DebugArgument, queryString);
            LoopFlag = ReadBool(LoopArgument, queryString);
            SystemTimeFlag = ReadBool(SystemTimeArgument, queryString);
        }
        catch
        {
            // ignored
        }
    }

    public override void Dispose()
    {
        _saveSettingsProvider.SaveSettings -= SaveSettingsProviderOnSaveSettings;

        base.Dispose();
    }

    private void SelectFileDialog()
    {
        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
        {
            var prefix = "file://";
            // Starts in the folder of the current file; when there is no parent the path itself is
            // used.
            openFileDialog.InitialDirectory = Directory.GetParent(FileLocalPath)?.FullName ?? FileLocalPath;
            openFileDialog.Filter = "Video Types|*.mp4;*.avi;*.mkv;*.mpg;*.mpeg;*.m4v";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FilePath = prefix + openFileDialog.FileName.Replace("%", "%25").Replace("#", "%23").Replace("\\", "/");
            }
        }
    }

    protected override void OnParameterInitialized()
    {
        // Same nested tuple as the other source editors; any other shape makes the cast throw
        // InvalidCastException.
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
            case nameof(FilePath):
                // Order matters: playback stops before the controller is reinitialised, the source
                // is written before playback resumes, and the flags are re-read only after the
                // source is stored.
                lock (_locker)
                {
                    _videoController.StopPlayer();

                    ClearVisual();

                    // Throws UriFormatException for a path that is not an absolute URI, before
                    // anything else is changed.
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
                    IsCanChangeFile = true;

                    // Skipped for flag toggles, whose caller sets the flag from the returned
                    // value.
                    if (!_changesFromCheck)
                        UpdateArguments();

                    // Kept in step with the parsed URI, so a toggle that only changes the query
                    // leaves the local path the same.
                    FileLocalPath = uri.LocalPath;
                }

                break;
        }
    }

    private void UpdateQueryString<TArgument>(string argument, TArgument value)
    {
        // Parsed once to read the existing query, then rebuilt through UriBuilder so the path is
        // kept while the query is replaced.
        var builder = new Uri(FilePath);
        var parameters = System.Web.HttpUtility.ParseQueryString(builder.Query);
        var urlBuilder = new UriBuilder(FilePath);
        // bool values are written in lower case, e.g. True becomes "true"; bool.TryParse in
        // ReadBool accepts either case.
        parameters[argument] = value?.ToString()?.ToLower();
        var newQueryString = ConstructQueryString(parameters);
        urlBuilder.Query = newQueryString;
        // Assigning FilePath raises the full restart sequence in OnPropertyChanged.
        FilePath = urlBuilder.Uri.OriginalString;
    }

    /// <summary>
    /// Keys are written as they are and values are URL-encoded. {loop: "true", debug: "false"}
    /// gives "loop=true&amp;debug=false" after the trailing '&amp;' is trimmed, and an empty
    /// collection gives an empty string.
    /// </summary>
    private static string ConstructQueryString(NameValueCollection parameters)
    {
        var result = new StringBuilder();

        foreach (string key in parameters)
        {
            result.Append($"{key}={System.Web.HttpUtility.UrlEncode(parameters[key])}&");
        }

        return result.Length > 0 ? result.ToString(0, result.Length - 1) : string.Empty;
    }

    /// <summary>
    /// A missing, empty or unparsable value yields false.
    /// </summary>
    private bool ReadBool(string argument, string queryString) => ReadSomething(argument, queryString, valueString =>
        bool.TryParse(valueString, out var result) && result);

    /// <summary>
    /// Accepts plain milliseconds, or a TimeSpan string such as "00:01:30", which gives 90000;
    /// anything else gives 0.
    /// </summary>
    private long ReadTime(string argument, string queryString) => ReadSomething(argument, queryString, valueString =>
        long.TryParse(valueString, out var ms)
            ? ms
            : TimeSpan.TryParse(valueString, out var time)
                ? (long)time.TotalMilliseconds
                : 0);

    private static T ReadSomething<T>(string argument, string queryString, Func<string, T> parse)
    {
        var parameters = System.Web.HttpUtility.ParseQueryString(queryString);
        var valueString = parameters[argument];
        // An absent or empty parameter returns default(T) without calling parse.
        return string.IsNullOrEmpty(valueString) ? default : parse(valueString);
    }

    private void SetSource()
    {
        try
        {
            var value = ConstructUriBuilder().ToString();
            ChannelInfo.AnalyticsChannel.Source = value;

            _changeSource.Invoke();

            // Compares the new source with the stored original and tells the owner whether they
            // match.
            var source = ChannelInfo?.AnalyticsChannel?.GetChannelOriginal();
            
            if (!string.IsNullOrEmpty(source?.Source))
            {
                var isSelected = ChannelInfo.AnalyticsChannel.Source == source.Source;
                _selectedChanelChanged.Invoke(isSelected);
            }
        }
        catch (Exception e)
        {
            // Logs the exception and rethrows it, so the restart in OnPropertyChanged stops at
            // this point.
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// After a save (afterSave true) debug mode is allowed with an edited source; otherwise the source
    /// must equal the original, and the channel must be enabled.
    /// </summary>
    private void UpdateWebSocketButtonState(bool afterSave)
    {
        if (ChannelInfo?.AnalyticsChannel == null)
            IsCanDebugMode = false;

        if (ChannelInfo?.AnalyticsChannel == null)
            return;

        var original = ChannelInfo.AnalyticsChannel?.GetChannelOriginal();

        // False when there is no original source or the channel is disabled; otherwise true after
        // a save, or when the source equals the original.
        IsCanDebugMode = !string.IsNullOrEmpty(original?.Source) && ChannelInfo.AnalyticsChannel.IsEnabled &&
                         (afterSave || original.Source == ChannelInfo.AnalyticsChannel.Source);
    }

    private void ClearVisual()
    {
        // Only clears when no WebSocket stream is in use and the dominating video reports false.
        if (!_videoController.WebSocketStreamUse && _videoController.DominationVideoConnected == false)
        {
            VisualConnector.StopMainVideo();
            VisualConnector.ChangeStatus(ConnectionStatusType.Ok, "");
        }
    }

    private Uri ConstructUriBuilder()
    {
        // Throws UriFormatException if FilePath is not an absolute URI.
        return new Uri(FilePath);
    }
}
