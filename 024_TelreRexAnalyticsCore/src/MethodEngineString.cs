/*
 * Parses and formats a recognition method version made of a major number, an optional v plus
 * modification, and an optional letter suffix. Names are accepted with or without the prefix that
 * ToDatabaseNameString writes.
 */
using System.Collections.Immutable;
using System.Text.RegularExpressions;

namespace TelreRex.Analytics.Core;

public partial record MethodEngineString(int Version, int Modification, string Suffix = "")
{
    [GeneratedRegex(@"^(\d+)(?:v(\d+))?([a-zA-Z]*)$")]
    private static partial Regex MethodParse();

    public static MethodEngineString CreateFromVersion(string fullMethodName)
    {
        // The prefix is matched without regard to case, and leading underscores are then cut. For
        // example, prefix_12v3b becomes 12v3b, which parses as Version 12, Modification 3 and
        // Suffix b.
        var version = fullMethodName.StartsWith("3DiVi", StringComparison.InvariantCultureIgnoreCase)
            ? fullMethodName[5..].TrimStart('_')
            : fullMethodName;
        // An empty remainder, such as a bare prefix, returns Version 6 and Modification 6.
        if (string.IsNullOrEmpty(version))
        {
            return new MethodEngineString(6, 6);
        }

        // Whitespace-only input trims to empty and fails the regex, which needs at least one
        // digit, so it throws ArgumentException.
        var match = MethodParse().Match(version.Trim());
        if (!match.Success)
        {
            throw new ArgumentException("Not valid recognized method name");
        }

        var major = int.Parse(match.Groups[1].Value);
        // Without a v part, group 2 is empty and TryParse fails, so 7 parses as Version 7,
        // Modification 0. Likewise 12v parses as 12 with Suffix v, because the letter class
        // absorbs the lone v.
        if (!int.TryParse(match.Groups[2].Value, out var minor))
        {
            minor = 0;
        }

        var suffix = match.Groups[3].Value;
        return new MethodEngineString(major, minor, suffix);
    }

    public override string ToString() => ToVersionString();

    public string ToVersionString() => $"{Version}v{Modification}{Suffix}";

    public string ToDatabaseNameString() => $"3DiVi_{Version}v{Modification}{Suffix}";
}
