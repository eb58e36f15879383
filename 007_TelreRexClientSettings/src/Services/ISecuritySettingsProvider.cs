/*
 * Supplies a SecurityModel through Settings, from a disposable provider.
 */
using System;

using TelreRex.Client.SDK;

namespace TelreRex.ClientSettings.Services
{
	interface ISecuritySettingsProvider : IDisposable
    {
		SecurityModel Settings { get; }
    }
}
