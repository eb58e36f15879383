/*
 * Holds one video server, rejecting a null one at construction, and on each request asks that
 * server to create its common storage settings object, returning it unchanged.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class CommonStorageSettingsDescriptor : SettingsDescriptorBase
{
    private VideoServer Server { get; }

    public CommonStorageSettingsDescriptor(VideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }

    public IStorageCommonSettings CreateCommonStorageSettings()
    {
        return Server.CreateStorageCommonSettings();
    }
}
