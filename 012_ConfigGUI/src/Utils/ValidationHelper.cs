using System.Text.RegularExpressions;

namespace ConfigGUI.Utils;

/// <summary>
/// Checks of the host names and ports typed into the settings.
/// </summary>
public static class ValidationHelper
{
    /// <summary>
    /// A dotted IPv4 address, or a host name of dot-separated labels of letters, digits and inner
    /// hyphens (localhost among them).
    /// </summary>
    public static readonly Regex HostValidationRegex = new(
        @"^((25[0-5]|2[0-4]\d|[01]?\d?\d)\.){3}(25[0-5]|2[0-4]\d|[01]?\d?\d)$|^(?=.{1,253}$)((?!-)[A-Za-z0-9-]{1,63}(?<!-))(\.((?!-)[A-Za-z0-9-]{1,63}(?<!-)))*$");

    public static bool IsValidPort(string? port)
        => ushort.TryParse(port, out var value) && value > 0;
}
