using System.Text.RegularExpressions;

namespace TelreRex.Client.SDK;

public static class VersionEx
{
    /// <summary>
    /// The first dotted number in the text ("1.12.3-beta" gives 1.12.3); 0.0 when there is none.
    /// </summary>
    public static Version Parse(string text)
    {
        var match = Regex.Match(text ?? string.Empty, @"\d+(\.\d+){1,3}");
        return match.Success ? Version.Parse(match.Value) : new Version();
    }
}
