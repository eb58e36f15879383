/*
 * Holds one non-null video server and passes requests to it: create its common settings, restart
 * it, or build an HTTP digest port checker for it.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class VideoServerCommonSettingsDescriptor : SettingsDescriptorBase
{
    private readonly IVideoServer _server;

    public VideoServerCommonSettingsDescriptor(IVideoServer server)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));
    }

    public ICommonSettings Create()
    {
        return _server.CreateCommonSettings();
    }

    public void Restart()
    {
        _server.Restart();
    }

    /// <summary>
    /// A new checker on every call; a null port is handed through unchanged.
    /// </summary>
    public HttpDigestPortChecker CreateHttpDigestPortChecker(int? httpDigestPort)
    {
        return new HttpDigestPortChecker(_server, httpDigestPort);
    }
}
