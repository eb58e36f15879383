/*
 * Holds the license file path, which is null when not configured.
 */
namespace TelreRex.Analytics.Core.Protection;

public sealed class LicenseWatcherOptions
{
    public string? LicenseFilePath { get; set; }
}
