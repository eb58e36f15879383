using System.Text.RegularExpressions;

namespace TelreRex.Client.SDK.Helpers;

public static class VersionEx
{
    /// <summary>
    /// The version that the text begins with ("2.4.1-beta" gives 2.4.1, "7" gives 7.0); 0.0 when it
    /// begins with none.
    /// </summary>
    public static Version Parse(string? text)
    {
        var head = Regex.Match(text ?? string.Empty, @"^\s*(\d+)(\.\d+){0,3}").Value.Trim();
        if (head.Length == 0)
            return new Version(0, 0);
        return Version.Parse(head.Contains('.') ? head : head + ".0");
    }
}
