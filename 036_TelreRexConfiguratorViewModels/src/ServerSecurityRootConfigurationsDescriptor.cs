/*
 * Holds one non-null video server and passes through, on every read, whether that server's root
 * account still has its default password.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class ServerSecurityRootConfigurationsDescriptor : SettingsDescriptorBase
{
    public IVideoServer Server { get; }

    public bool IsRootHasDefaultPassword => Server.IsRootHasDefaultPassword;

    public ServerSecurityRootConfigurationsDescriptor(IVideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }
}
