/*
 * Wraps one non-null video server and exposes its disk warnings collection, fetched from the
 * server on every read.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.UICommon.Collections;
using System;

namespace TelreRex.Configurator.ViewModels;

public class StorageDescriptor : SettingsDescriptorBase
{
    public VideoServer Server { get; }

    public ReadOnlySyncObservableCollection<string> Warnings => Server.DisksWarnings;

    public StorageDescriptor(VideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }
}
