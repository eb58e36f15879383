using ConfigGUI.Model.Data;

namespace ConfigGUI.Utils;

/// <summary>
/// The server's API version, and whether it has a feature (TelreRex.Analytics.SDK.ServerFeatures).
/// </summary>
public static class VersionHelper
{
    /// <summary>
    /// A missing or unreadable version counts as 0.0, which has no feature.
    /// </summary>
    public static Version GetVersion(this string? apiVersion)
        => Version.TryParse(apiVersion, out var version) ? version : new Version(0, 0);

    public static bool IsSupport(ServerData serverData, Func<Version, bool> feature)
        => feature(GetVersion(serverData.ServerInfo?.ApiVersion));
}
