/*
 * Edits a server's list of time zones with the same pattern of an original copy, a working clone
 * and two change flags. TimeZones exposes the working copy's collection. A
 * ChangeNotificationWrapper on that collection reports both collection changes and property
 * changes of its items, and each one rechecks the unsaved flag against the original. A server
 * watcher re-reads the settings to set HasExternalChanges. After a save the working copy is
 * replaced by the server's result, so the collection and its wrapper are rebuilt through
 * InitPropertiesFrom.
 */
using System.Collections.ObjectModel;
using Catel.Data;
using TelreRex.Configurator.SDK.Helpers;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class ServerTimeZonesSettings : NotifyObject, ISettings
{
    private ReadOnlyObservableCollection<TimeZone> _timeZones;
    public ReadOnlyObservableCollection<TimeZone> TimeZones
    {
        get => _timeZones;
        private set => SetProperty(ref _timeZones, value);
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

    /// <summary>
    /// Original is the last read or saved state; actual is the clone that TimeZones, AddTimeZone
    /// and RemoveTimezone act on.
    /// </summary>
    private TimeZonesSettings _settingsOriginal;
    private TimeZonesSettings _settingsActual;
        
    private readonly IPropertyWatcher _watcher;

    public ServerTimeZonesSettings(TelreRexServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));

        _settingsOriginal = server.GeTimeZonesSettings();
        // The clone keeps edits to the working copy from also changing the original baseline.
        _settingsActual = _settingsOriginal.Clone();
        InitPropertiesFrom(_settingsActual);

        _watcher = TimeZonesSettings.CreateWatcher(Server);
        _watcher.PropertyChanged += WatcherOnPropertyChanged;
    }

    private ChangeNotificationWrapper? _timeZonesNotifications;

    /// <summary>
    /// Detaches the previous wrapper before wrapping the new collection, so events from a replaced
    /// collection no longer recheck the flags. It runs from the constructor, when there is no
    /// previous wrapper, and after each save.
    /// </summary>
    private void InitPropertiesFrom(TimeZonesSettings settings)
    {
        if (_timeZonesNotifications is not null)
        {
            _timeZonesNotifications.CollectionChanged -= TimeZonesNotificationsOnCollectionChanged;
            _timeZonesNotifications.CollectionItemPropertyChanged -= TimeZonesNotificationsOnCollectionItemPropertyChanged;
            _timeZonesNotifications.UnsubscribeFromAllEvents();
        }

        // TimeZones is the working copy's own collection, not a copy, so edits made through it
        // change the working copy that the unsaved-changes check compares.
        TimeZones = settings.TimeZones;
        _timeZonesNotifications = new ChangeNotificationWrapper(TimeZones);
        _timeZonesNotifications.CollectionChanged += TimeZonesNotificationsOnCollectionChanged;
        _timeZonesNotifications.CollectionItemPropertyChanged += TimeZonesNotificationsOnCollectionItemPropertyChanged;
    }

    public void Dispose()
    {
        if (_timeZonesNotifications is not null)
        {
            _timeZonesNotifications.CollectionChanged -= TimeZonesNotificationsOnCollectionChanged;
            _timeZonesNotifications.CollectionItemPropertyChanged -= TimeZonesNotificationsOnCollectionItemPropertyChanged;
            _timeZonesNotifications.UnsubscribeFromAllEvents();
        }
            
        _watcher.PropertyChanged -= WatcherOnPropertyChanged;
        _watcher.Dispose();
    }

    public async Task SaveAsync(Action<string>? trace, CancellationToken cancellationToken, bool suppressReconnection = false)
    {
        var settings = await Server.ApplySettingsAsync(_settingsActual, trace, suppressReconnection, cancellationToken)
            .ConfigureAwait(false);
            
        _settingsActual = settings;
        _settingsOriginal = _settingsActual.Clone();

        HasUnsavedChanges = HasExternalChanges = false;
        // Rewiring is needed because the working copy is a new object from the server, and the old
        // wrapper still watches the previous collection.
        InitPropertiesFrom(_settingsActual);
    }

    /// <summary>
    /// No recheck happens here; the unsaved flag updates only through the wrapper's events if the
    /// call changes the TimeZones collection. AddTimeZone below works the same way.
    /// </summary>
    public void RemoveTimezone()
    {
        _settingsActual.RemoveTimezone();
    }

    public void AddTimeZone()
    {
        _settingsActual.AddTimeZone();
    }

    private void TimeZonesNotificationsOnCollectionItemPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        CheckForUnsavedChanges();
    }

    private void TimeZonesNotificationsOnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        CheckForUnsavedChanges();
    }

    private void WatcherOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        CheckForExternalChanges();
    }

    /// <summary>
    /// Compares a fresh read from the server with the original rather than the working copy, so
    /// pending local edits are not reported as external.
    /// </summary>
    private void CheckForExternalChanges()
    {
        var timeZone = Server.GeTimeZonesSettings();
        HasExternalChanges = !_settingsOriginal.Equals(timeZone);
    }

    private void CheckForUnsavedChanges()
    {
        HasUnsavedChanges = _settingsOriginal.Equals(_settingsActual) is false;
    }
}
