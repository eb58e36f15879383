/*
 * Presents the network settings of several servers as one editable set. The constructor creates
 * one settings object per server, computes each shared value, then subscribes to their change
 * events. Each shared property holds the common value when all servers agree and null when they
 * differ, alongside an "are the same" flag. Setting a property writes the value to every server,
 * recomputes it, then reads the unsaved-changes and restart flags back from the servers. SaveAsync
 * saves all servers at once, and Dispose detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using TelreRex.Configurator.SDK.Infrastructure;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class ManyServersNetworkSettings: NotifyObject, IDisposable
{
    private bool _areDHCPTheSame;
    private string _mask;
    private bool _areMasksTheSame;
    private uint? _port;
    private bool _arePortsTheSame;
    private string _gateway;
    private bool _areGatewaysTheSame;
    private bool _hasUnsavedChanges;
    private bool _hasExternalChanges;
    private bool _isRestartRequired;

    /// <summary>
    /// One entry per server in input order. The first entry is the reference that every "are the
    /// same" check compares against.
    /// </summary>
    private readonly INetworkSettings[] _settings;
    private bool? _isDhcpEnabled;
    private IReadOnlyList<bool> _dhcpPossibleValues;

    #region Properties

    public bool? IsDHCPEnabled
    {
        get => _isDhcpEnabled;
        set
        {
            // Null means the servers differ and cannot be written, so it is ignored, as is a value
            // equal to the current one.
            if (!value.HasValue || value == _isDhcpEnabled)
                return;

            // After this loop all adapters hold the same value, so UpdateDHCP sets AreDHCPTheSame
            // and shows this value.
            foreach (var setting in _settings)
                setting.PrimaryAdapter.IsDHCPEnabled = value.Value;

            UpdateDHCP();

            // Both flags are taken from the servers rather than set to true, so they reflect what
            // the settings objects report.
            CheckForUnsavedChanges();
        }
    }

    public bool AreDHCPTheSame
    {
        get => _areDHCPTheSame;
        private set => SetProperty(ref _areDHCPTheSame, value);
    }

    public IReadOnlyList<bool> DHCPPossibleValues
    {
        get => _dhcpPossibleValues;
        private set => SetProperty(ref _dhcpPossibleValues, value);
    }

    public string Mask
    {
        get => _mask;
        set
        {
            // Null is not filtered out here. When the masks differ the field is already null, so
            // assigning null returns early, but assigning null to a shared mask writes null to
            // every adapter.
            if (value == _mask)
                return;

            foreach (var setting in _settings)
                 setting.PrimaryAdapter.Mask = value;

            UpdateMask();

            CheckForUnsavedChanges();
        }
    }

    public bool AreMasksTheSame
    {
        get => _areMasksTheSame;
        private set => SetProperty(ref _areMasksTheSame, value);
    }

    public uint? Port
    {
        get => _port;
        set
        {
            // As with DHCP, null stands for differing ports and is never written.
            if (!value.HasValue || value == _port)
                return;

            foreach (var setting in _settings)
                setting.Port = value.Value;

            UpdatePort();

            CheckForUnsavedChanges();
        }
    }

    public bool ArePortsTheSame
    {
        get => _arePortsTheSame;
        private set => SetProperty(ref _arePortsTheSame, value);
    }

    public string Gateway
    {
        get => _gateway;
        set
        {
            if (value == _gateway)
                return;

            foreach (var setting in _settings)
                setting.PrimaryAdapter.Gateway = value;

            UpdateGateway();

            CheckForUnsavedChanges();
        }
    }

    public bool AreGatewaysTheSame
    {
        get => _areGatewaysTheSame;
        private set => SetProperty(ref _areGatewaysTheSame, value);
    }

    public bool HasUnsavedChanges
    {
        get => _hasUnsavedChanges;
        private set => SetProperty(ref _hasUnsavedChanges, value);
    }

    public bool HasExternalChanges
    {
        get => _hasExternalChanges;
        private set => SetProperty(ref _hasExternalChanges, value);
    }

    public bool IsRestartRequired
    {
        get => _isRestartRequired;
        private set => SetProperty(ref _isRestartRequired, value);
    }

    #endregion

    public ManyServersNetworkSettings(IReadOnlyList<IVideoServer> servers)
    {
        // CreateNetworkSettings is called once per server, and edits made through this class are
        // held in these objects until SaveAsync.
        _settings = servers.Select(s => s.CreateNetworkSettings()).ToArray();

        // The possible DHCP values are computed only here, so later changes to DHCP support are
        // not reflected.
        UpdateDHCPPossibleValues();
        UpdateDHCP();
        UpdateMask();
        UpdatePort();
        UpdateGateway();

        foreach (var setting in _settings)
            setting.PropertyChanged += OnSettingsPropertyChanged;
    }

    public void Dispose()
    {
        foreach (var setting in _settings)
            setting.PropertyChanged -= OnSettingsPropertyChanged;
    }

    public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken)
    {
        // All saves run concurrently. If any of them fails, WhenAll throws and the flags below
        // stay set. With ConfigureAwait(false), the flag setters may run on a thread pool thread.
        await Task.WhenAll(_settings.Select(s => s.SaveAsync(trace, cancellationToken, false)))
            .ConfigureAwait(false);

        HasUnsavedChanges = HasExternalChanges = false;
    }

    private void CheckForUnsavedChanges()
    {
        HasUnsavedChanges = _settings.Any(s => s.HasUnsavedChanges);
        IsRestartRequired = _settings.Any(s => s.IsRestartRequired);
    }

    private void UpdateDHCPPossibleValues()
    {
        var first = _settings.FirstOrDefault();
        if (first != null)
        {
            // Example: with two servers that support DHCP and one that does not, the support flags
            // are not all equal, so only false is offered. Both values are offered only when every
            // server supports DHCP.
            if (_settings.All(s => s.PrimaryAdapter.IsDHCPSupported == first.PrimaryAdapter.IsDHCPSupported) &&
                first.PrimaryAdapter.IsDHCPSupported)
            {
                DHCPPossibleValues = new[] { false, true };
            }
            else
            {
                DHCPPossibleValues = new[] { false };
            }
        }
        else
        {
            DHCPPossibleValues = new[] { false };
        }
    }

    private void UpdateDHCP()
    {
        var first = _settings.FirstOrDefault();
        if (first != null)
        {
            // Example: DHCP true, true and false gives AreDHCPTheSame false and IsDHCPEnabled
            // null. With no servers, the flag is true and the value is null.
            AreDHCPTheSame = _settings.All(s => s.PrimaryAdapter.IsDHCPEnabled == first.PrimaryAdapter.IsDHCPEnabled);

            SetProperty(ref _isDhcpEnabled, AreDHCPTheSame ? first.PrimaryAdapter.IsDHCPEnabled : (bool?)null, nameof(IsDHCPEnabled));
        }
        else
        {
            AreDHCPTheSame = true;
            SetProperty(ref _isDhcpEnabled, null, nameof(IsDHCPEnabled));
        }
    }

    private void UpdateMask()
    {
        var first = _settings.FirstOrDefault();
        if (first != null)
        {
            AreMasksTheSame = _settings.All(s => s.PrimaryAdapter.Mask == first.PrimaryAdapter.Mask);
            // When the masks differ, Mask shows null. With no servers it is an empty string, while
            // Gateway and Port are null in that case.
            SetProperty(ref _mask, AreMasksTheSame ? first.PrimaryAdapter.Mask : null, nameof(Mask));
        }
        else
        {
            AreMasksTheSame = true;
            SetProperty(ref _mask, string.Empty, nameof(Mask));
        }
    }

    private void UpdatePort()
    {
        var first = _settings.FirstOrDefault();
        if (first != null)
        {
            ArePortsTheSame = _settings.All(s => s.Port == first.Port);
            // default(uint?) is null, which is the same value the Port setter refuses to write.
            SetProperty(ref _port, ArePortsTheSame ? first.Port : default(uint?), nameof(Port));
        }
        else
        {
            ArePortsTheSame = true;
            SetProperty(ref _port, default(uint?), nameof(Port));
        }
    }

    private void UpdateGateway()
    {
        var first = _settings.FirstOrDefault();
        if (first != null)
        {
            AreGatewaysTheSame = _settings.All(s => s.PrimaryAdapter.Gateway == first.PrimaryAdapter.Gateway);
            SetProperty(ref _gateway, AreGatewaysTheSame ? first.PrimaryAdapter.Gateway : null, nameof(Gateway));
        }
        else
        {
            AreGatewaysTheSame = true;
            SetProperty(ref _gateway, default(string), nameof(Gateway));
        }
    }

    private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Only HasExternalChanges is handled. It is recomputed across all servers, so one server
        // clearing its flag does not hide another's. Changes to other properties do not refresh
        // the shared values.
        if (args.PropertyName == nameof(HasExternalChanges))
        {
            HasExternalChanges = _settings.Any(s => s.HasExternalChanges);
        }
    }
}
