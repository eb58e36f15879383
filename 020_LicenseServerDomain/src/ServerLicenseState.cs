/*
 * Describes a server's license coverage as none, partial or whole.
 */
namespace LicenseServer.Domain
{
    public enum ServerLicenseState
    {
        HasNotGotAnyLicense,
        GotPartialLicense,
        GotWholeLicense
    }
}
