using System.Text.RegularExpressions;

namespace TelreRex.UICommon.Helpers;

public static class RegExHelper
{
    /// <summary>
    /// A pattern that matches the whole text as the wildcard does: '*' any run of characters, '?' one.
    /// </summary>
    public static string WildCardToRegular(string value)
        => "^" + Regex.Escape(value).Replace("\\*", ".*").Replace("\\?", ".") + "$";
}
