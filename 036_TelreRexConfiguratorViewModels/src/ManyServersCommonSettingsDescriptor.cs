/*
 * Keeps a non-null list of video servers, and each Create call wraps that same list in a new
 * object holding their shared common settings; an empty list is accepted.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;
using System.Collections.Generic;

namespace TelreRex.Configurator.ViewModels;

public class ManyServersCommonSettingsDescriptor : SettingsDescriptorBase
{
    private readonly IReadOnlyList<IVideoServer> _servers;

    public ManyServersCommonSettingsDescriptor(IReadOnlyList<IVideoServer> servers)
    {
        _servers = servers ?? throw new ArgumentNullException(nameof(servers));
    }

    public IServersCommonSettings Create()
    {
        return new ManyServersCommonSettings(_servers);
    }
}
