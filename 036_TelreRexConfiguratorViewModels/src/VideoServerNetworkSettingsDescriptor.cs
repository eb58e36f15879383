/*
 * Wraps one non-null video server for network settings: it exposes the server's Ethernet warnings,
 * creates its network settings, restarts it and builds port checkers.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.UICommon.Collections;
using System;

namespace TelreRex.Configurator.ViewModels;

public class VideoServerNetworkSettingsDescriptor : SettingsDescriptorBase
{
    public IVideoServer Server { get; }

    public ReadOnlySyncObservableCollection<string> Warnings => Server.EthernetWarnings;

    public VideoServerNetworkSettingsDescriptor(IVideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }

    public INetworkSettings Create()
    {
        return Server.CreateNetworkSettings();
    }

    public void Restart()
    {
        Server.Restart();
    }

    /// <summary>
    /// Each call builds a fresh checker for this server; the nullable port is passed through as
    /// given.
    /// </summary>
    public HttpIviPortChecker CreateIviPortChecker(int? safeRegionPort)
    {
        return new HttpIviPortChecker(Server, safeRegionPort);
    }
}
