/*
 * Groups one channel's access settings and camera name with its users' permissions. The user named
 * "root" is dropped, the rest are sorted by name ignoring case, and they are wrapped in a
 * collection whose event handlers Dispose detaches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Settings.Security;

namespace TelreRex.Configurator.SDK.Models;

public class ChannelPermissionsMap: IDisposable
{
    public ChannelAccessSettings Access { get; }

    public string CameraName { get; }

    public ChannelPermissionsForUserCollection Users { get; }

    public ChannelPermissionsMap(IReadOnlyList<ChannelPermissionsForUser> users,
        ChannelAccessSettings access, string cameraName)
    {
        Access = access;
        CameraName = cameraName;

        // The comparison is exact and case-sensitive, so only the name "root" spelled that way is
        // removed.
        var list = new List<ChannelPermissionsForUser>(users.Where(item => item.UserName != "root"));
        list.Sort((x, y) => string.Compare(x.UserName, y.UserName, StringComparison.OrdinalIgnoreCase));
        
        Users = new ChannelPermissionsForUserCollection(list);
    }

    public void Dispose()
    {
        Users.Dispose();
    }
}
