/*
 * Exposes license data as a ServerInformation, the same type the configuration provider exposes.
 */
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Protection;

public interface ILicenseManager
{
    ServerInformation License { get; }
}
