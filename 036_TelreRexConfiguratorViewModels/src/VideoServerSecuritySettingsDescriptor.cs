/*
 * Holds one non-null video server, creates its security settings on request and exposes its name,
 * while also supplying tab header data.
 */
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class VideoServerSecuritySettingsDescriptor : SettingsDescriptorBase, ITabHeaderData
{
    private readonly IVideoServer _server;

    public string ServerName => _server.Name;

    public VideoServerSecuritySettingsDescriptor(IVideoServer server)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));
    }

    public ISecuritySettings Create()
    {
        return _server.CreateSecuritySettings();
    }

    /// <summary>
    /// Header text and icon are fixed, and the warning flag is constant false, so this tab never
    /// shows a warning.
    /// </summary>
    public string TabHeaderText => "Политика безопасности";
    public PackIconKind TabHeaderIcon => PackIconKind.SecurityLock;

    public bool IsWarningDisplaying => false;
}
