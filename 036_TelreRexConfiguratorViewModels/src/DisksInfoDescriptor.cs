/*
 * Wraps one non-null video server and exposes its disk warnings collection, read from the server
 * on every access rather than stored here.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.UICommon.Collections;
using System;

namespace TelreRex.Configurator.ViewModels;

public class DisksInfoDescriptor : SettingsDescriptorBase
{
    public VideoServer Server { get; }

    public ReadOnlySyncObservableCollection<string> Warnings => Server.DisksWarnings;

    public DisksInfoDescriptor(VideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }
}
