/*
 * Supplies a MiscSettingsModel through Settings, from a disposable provider.
 */
using System;

using TelreRex.ClientSettings.Models;

namespace TelreRex.ClientSettings.Services
{
	interface IMiscSettingsProvider : IDisposable
    {
		MiscSettingsModel Settings { get; }
    }
}
