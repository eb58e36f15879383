/*
 * Keeps an editable copy of a server's time settings next to the copy last read from or saved to
 * the server. The two are compared to set HasUnsavedChanges. A server watcher re-reads the
 * settings and compares them with the original to set HasExternalChanges. A one-second timer
 * refreshes DateTime as the server time plus the working copy's TimeOffset. SaveAsync sends the
 * working copy, adopts what the server returns and clears both flags. Dispose stops the timer and
 * detaches the watcher.
 */
using System.Threading.Tasks;
using Catel.Data;
using TelreRex.Configurator.SDK.Helpers;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class ServerTimeSettings : NotifyObject, IServerTimeSettings
{
    private DateTime _dateTime;
    public DateTime DateTime
    {
        get => _dateTime;
    }

    /// <summary>
    /// Stores the chosen time as an offset from the server's current time rather than as a fixed
    /// value, so the shown clock keeps running: with server time 10:00:00 and value 10:05:00 the
    /// offset is five minutes, and each later tick shows server time plus five minutes. OnTick runs
    /// at once so DateTime changes without waiting for the timer.
    /// </summary>
    public void SetDateTime(DateTime value)
    {
        _timeSettingsActual.TimeOffset = value - Server.Time;
        OnTick(null);
        CheckForUnsavedChanges();
    }

    private string _ntpServerAddress;
    /// <summary>
    /// NTP server address
    /// </summary>
    public string NtpServerAddress
    {
        get => _ntpServerAddress;
        set => SetProperty(ref _ntpServerAddress, value);
    }
    private TimeSpan _timezoneOffset;
    /// <summary>
    /// Current time zone (offset from UTC)
    /// </summary>
    public TimeSpan TimezoneOffset
    {
        get => _timezoneOffset;
        set => SetProperty(ref _timezoneOffset, value);
    }

    private TelreRexServer Server { get; }

    private bool _hasUnsavedChanges;
    public bool HasUnsavedChanges
    {
        get => _hasUnsavedChanges;
        private set => SetProperty(ref _hasUnsavedChanges, value);
    }

    private bool _hasExternalChanges;
    public bool HasExternalChanges
    {
        get => _hasExternalChanges;
        private set => SetProperty(ref _hasExternalChanges, value);
    }
        
    private readonly IPropertyWatcher _timeWatcher;
    private readonly Timer _timer;

    /// <summary>
    /// Original is the baseline from the last read or save, and actual is the working copy that
    /// edits go into. Both flags come from comparing against the original with Equals.
    /// </summary>
    private TelreRex.ServerTimeSettings _timeSettingsOriginal;
    private TelreRex.ServerTimeSettings _timeSettingsActual;

    public ServerTimeSettings(TelreRexServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));

        _timeSettingsOriginal = server.GetTimeSettings();
        // The clone keeps edits to the working copy out of the original; sharing one instance
        // would make them always compare equal.
        _timeSettingsActual = _timeSettingsOriginal.Clone();
        // Backing fields are assigned directly, which bypasses SetProperty, so OnPropertyChanged
        // does not copy these values back or recheck during construction.
        _ntpServerAddress = _timeSettingsActual.NtpServerAddress;
        _timezoneOffset = _timeSettingsActual.TimezoneOffset;

        _timeWatcher = TelreRex.ServerTimeSettings.CreateWatcher(server);
        _timeWatcher.PropertyChanged += WatcherOnPropertyChanged;

        // The first tick fires after one second and then every second; the direct OnTick call
        // below fills DateTime right away.
        _timer = new Timer(OnTick, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        OnTick(null);
    }

    public void Dispose()
    {
        _timeWatcher.PropertyChanged -= WatcherOnPropertyChanged;
        _timeWatcher.Dispose();
        _timer.Dispose();
    }

    public async Task SaveAsync(Action<string>? trace, CancellationToken cancellationToken, bool suppressReconnection = false)
    {
        var settings = await Server.ApplySettingsAsync(_timeSettingsActual, trace, suppressReconnection, cancellationToken)
            .ConfigureAwait(false);

        // The settings the server returns become the working copy, and the original is re-cloned
        // from them, so both flags can be cleared.
        _timeSettingsActual = settings;
        _timeSettingsOriginal = _timeSettingsActual.Clone();

        HasUnsavedChanges = HasExternalChanges = false;
    }

    /// <summary>
    /// Does nothing while disconnected. Any exception while reading the server time is swallowed,
    /// so the timer callback returns and DateTime keeps its last value.
    /// </summary>
    private void OnTick(object? state)
    {
        if (Server.IsConnected is false)
            return;

        DateTime time;
        try
        {
            time = Server.Time + _timeSettingsActual.TimeOffset;
        }
        catch (Exception)
        {
            return;
        }

        SetProperty(ref _dateTime, time, nameof(DateTime));
    }

    /// <summary>
    /// Only the two editable properties are copied into the working copy before rechecking. Other
    /// names, such as DateTime or the flags, are just passed to the base.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName)
    {
        switch (propertyName)
        {
            case nameof(NtpServerAddress):
                _timeSettingsActual.NtpServerAddress = NtpServerAddress;
                CheckForUnsavedChanges();
                break;
            case nameof(TimezoneOffset):
                _timeSettingsActual.TimezoneOffset = TimezoneOffset;
                CheckForUnsavedChanges();
                break;
        }

        base.OnPropertyChanged(propertyName);
    }

    private void WatcherOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        CheckForExternalChanges();
    }

    /// <summary>
    /// Reads the server's current settings on every watcher event and compares them with the
    /// original, not the working copy, so local edits never count as external changes.
    /// </summary>
    private void CheckForExternalChanges()
    {
        var timeZone = Server.GetTimeSettings();
        HasExternalChanges = !_timeSettingsOriginal.Equals(timeZone);
    }

    private void CheckForUnsavedChanges()
    {
        HasUnsavedChanges = _timeSettingsOriginal.Equals(_timeSettingsActual) is false;
    }
}
