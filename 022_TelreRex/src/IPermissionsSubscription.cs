/*
 * Exposes current server permissions and an event raised with the new permissions.
 */
using System;

using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex {
	public interface IPermissionsSubscription {
		event Action<IServerPermissions> PermissionsChanged;
		IServerPermissions Permissions { get; }
	}
}
