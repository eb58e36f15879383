/*
 * Holds one non-null video server, hands out its users management object and supplies tab header
 * data for the users tab.
 */
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using System;

namespace TelreRex.Configurator.ViewModels;

public class VideoServerUsersListDescriptor : SettingsDescriptorBase, ITabHeaderData
{
    private readonly IVideoServer _server;
    public bool IsRootHasDefaultPassword => _server.IsRootHasDefaultPassword;

    public VideoServerUsersListDescriptor(IVideoServer server)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));
    }

    public IUsersManagement GetUsersManagement()
    {
        return _server.GetUsersManagement();
    }

    public string TabHeaderText => "Пользователи";
    public PackIconKind TabHeaderIcon => PackIconKind.Users;

    /// <summary>
    /// The tab warning mirrors the server's default-root-password flag, read anew each time.
    /// </summary>
    public bool IsWarningDisplaying => IsRootHasDefaultPassword;
}
