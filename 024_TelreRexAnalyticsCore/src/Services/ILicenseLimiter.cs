/*
 * Restricts a set of channels, keyed by integer ID, according to server license information.
 */
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.Services;

public interface ILicenseLimiter
{
    LicenseRestrictionResult RestrictByLicense(IReadOnlyDictionary<Int32, Channel> channels, ServerInformation license);
}
