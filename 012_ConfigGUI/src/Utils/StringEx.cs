namespace ConfigGUI.Utils;

public static class StringEx
{
    /// <summary>
    /// A null source gives false; the comparison is ordinal and ignores case.
    /// </summary>
    public static bool ContainsIgnoreCase(this string source, string value)
        => source is not null && source.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
}
