/*
 * Holds one non-null video server and, on each call, returns the long-term storage settings that
 * the server itself creates; the descriptor keeps no state besides the server.
 */
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class LongTermStorageConfigDescriptor : SettingsDescriptorBase
{
    public VideoServer Server { get; }

    public LongTermStorageConfigDescriptor(VideoServer server)
    {
        Server = server ?? throw new ArgumentNullException(nameof(server));
    }

    public LongTermStorageSettings CreateLongTermStorageConfig()
    {
        return Server.CreateLongTermStorageConfig();
    }
}
