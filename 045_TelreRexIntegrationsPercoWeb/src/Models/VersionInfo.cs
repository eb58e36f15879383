namespace TelreRex.Integrations.PercoWeb.Models;

/// <summary>
/// The service's file version and the build it comes from.
/// </summary>
public record VersionInfo(string Version, string BuildTimestamp, string CommitBranch, string CommitHash);
