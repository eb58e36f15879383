/*
 * Keeps a local copy of a server's primary adapter IP, clients' second adapter IP and port. The
 * constructor reads them once from the server's network settings and then attaches a watcher. Each
 * property change the watcher reports causes a fresh read, but only while the server is connected.
 * Dispose unhooks and releases the watcher.
 */
using System;
using System.ComponentModel;
using TelreRex.Common;
using TelreRex.Settings;
using Catel;
using Catel.MVVM;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class VideoServerClientAdaptersNetworkSettingsObserver : NotifyObject, IDisposable
{
    private readonly TelreRexServer _server;

    private readonly IPropertyWatcher _watcher;

    private string _ip1;

    private string _ip4;

    private uint _port;

    public string Ip1 {
        get => _ip1;
        set => SetProperty(ref _ip1, value);
    }

    public string Ip4 {
        get => _ip4;
        set => SetProperty(ref _ip4, value);
    }

    public uint Port {
        get => _port;
        set => SetProperty(ref _port, value);
    }

    public VideoServerClientAdaptersNetworkSettingsObserver(TelreRexServer server)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));

        var settings = _server.GetNetworkSettings();

        ReadFrom(settings);

        // The watcher is attached only after the first read, so the initial values come from a
        // direct read rather than from a change event.
        _watcher = NetworkSettings.CreateWatcher(server);

        _watcher.PropertyChanged += WatcherOnPropertyChanged;
    }

    private void ReadFrom(NetworkSettings settings)
    {
        Ip1 = settings.PrimaryAdapter.Ip;
        Ip4 = settings.ClientsSecondAdapter.Ip;
        Port = settings.Port;
    }

    public void Dispose()
    {
        _watcher.PropertyChanged -= WatcherOnPropertyChanged;
        _watcher.Dispose();
    }

    /// <summary>
    /// Overwrites the cached values locally without writing anything to the server; the next
    /// watcher-triggered read replaces them again.
    /// </summary>
    public void ForceSettingsChanging(string ip1, string ip4, uint port)
    {
        Ip1 = ip1;
        Ip4 = ip4;
        Port = port;
    }

    private void WatcherOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // While disconnected the re-read is skipped, so the last known values stay in place.
        if (_server.IsConnected is false) {
            return;
        }

        var settings = _server.GetNetworkSettings();
        ReadFrom(settings);
    }
}
