/*
 * A user descriptor that also lists the servers lacking this user and raises an event when that
 * list changes.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using System.Collections.Generic;

namespace TelreRex.Configurator.SDK.Models;

public interface IComposedUserDescriptor : IUserDescriptor
{
    event EventHandler ServersWithoutThisUserChanged;
    IReadOnlyList<IVideoServer> ServersWithoutThisUser { get; }
}
