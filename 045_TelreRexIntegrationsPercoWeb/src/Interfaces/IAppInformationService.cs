/*
 * Exposes the application's version details as one read-only property.
 */
using TelreRex.Integrations.PercoWeb.Models;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IAppInformationService
{
    VersionInfo VersionInfo { get; }
}
