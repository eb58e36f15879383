/*
 * Presents a server's SNMP settings as bindable properties over an editable clone of the settings
 * read from the server. Each edit to the enabled flag, trap address or trap port is written into
 * the working copy, which is then compared with the original to set HasUnsavedChanges. A server
 * watcher re-reads the settings and compares them with the original to set HasExternalChanges.
 * SaveAsync sends the working copy, adopts the server's result as both working copy and baseline,
 * and clears the flags.
 */
using System.Threading.Tasks;
using Catel.Data;
using TelreRex.Configurator.SDK.Helpers;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class SnmpSettings : NotifyObject, ISnmpSettings
{
    private bool _isSnmpExist;
    /// <summary>
    /// Read-only to callers and never copied into the working copy, so it only reports what the
    /// server gave at construction.
    /// </summary>
    public bool IsSNMPExist
    {
        get => _isSnmpExist;
        private set => SetProperty(ref _isSnmpExist, value);
    }
        
    private bool _isSnmpEnabled;
    public bool IsSNMPEnabled
    {
        get => _isSnmpEnabled;
        set => SetProperty(ref _isSnmpEnabled, value);
    }
        
    private string _snmpTrapAddress;
    public string SNMPTrapAddress
    {
        get => _snmpTrapAddress;
        set => SetProperty(ref _snmpTrapAddress, value);
    }
        
    private uint _snmpTrapPort;
    public uint SNMPTrapPort
    {
        get => _snmpTrapPort;
        set => SetProperty(ref _snmpTrapPort, value);
    }

    private readonly TelreRexServer _server;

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

    private readonly IPropertyWatcher _watcher;

    public SnmpSettings(TelreRexServer server)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));

        // The working copy must be assigned before the setters below, because each setter triggers
        // OnPropertyChanged, which writes into it. Here they write back the same values and
        // recheck, leaving the flag false as long as the clone compares equal.
        _snmpSettingsOriginal = server.GetSNMPSettings();
        _snmpSettingsActual = _snmpSettingsOriginal.Clone();
        IsSNMPExist = _snmpSettingsActual.IsExist;
        IsSNMPEnabled = _snmpSettingsActual.IsEnabled;
        SNMPTrapAddress = _snmpSettingsActual.TrapIP;
        SNMPTrapPort = _snmpSettingsActual.TrapPort;

        _watcher = SNMPSettings.CreateWatcher(server);
        _watcher.PropertyChanged += WatcherOnPropertyChanged;
    }

    public void Dispose()
    {
        _watcher.PropertyChanged -= WatcherOnPropertyChanged;
        _watcher.Dispose();
    }

    /// <summary>
    /// Original is the baseline from the last read or save; actual holds the edits and is what
    /// SaveAsync sends.
    /// </summary>
    private SNMPSettings _snmpSettingsOriginal;
    private SNMPSettings _snmpSettingsActual;
        
    public async Task SaveAsync(Action<string>? trace, CancellationToken cancellationToken, bool suppressReconnection = false)
    {
        var settings = await _server.ApplySettingsAsync(_snmpSettingsActual, trace, suppressReconnection, cancellationToken)
            .ConfigureAwait(false);
            
        // The returned settings become the working copy, and the original is a clone of them, so
        // both flags reset to false.
        _snmpSettingsActual = settings;
        _snmpSettingsOriginal = _snmpSettingsActual.Clone();
        HasUnsavedChanges = HasExternalChanges = false;
    }

    /// <summary>
    /// Copies an edited value into the working copy before rechecking; IsSNMPExist and the flags
    /// fall through to the base unchanged.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName)
    {
        switch (propertyName)
        {
            case nameof(IsSNMPEnabled):
                _snmpSettingsActual.IsEnabled = IsSNMPEnabled;
                CheckForUnsavedChanges();
                break;
            case nameof(SNMPTrapAddress):
                _snmpSettingsActual.TrapIP = SNMPTrapAddress;
                CheckForUnsavedChanges();
                break;
            case nameof(SNMPTrapPort):
                _snmpSettingsActual.TrapPort = SNMPTrapPort;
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
    /// Compares the server's current settings with the original, so local unsaved edits are not
    /// mistaken for external changes.
    /// </summary>
    private void CheckForExternalChanges()
    {
        var snmp = _server.GetSNMPSettings();
        HasExternalChanges = !_snmpSettingsOriginal.Equals(snmp);
    }

    private void CheckForUnsavedChanges()
    {
        HasUnsavedChanges = _snmpSettingsOriginal.Equals(_snmpSettingsActual) is false;
    }
}
