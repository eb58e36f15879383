/*
 * Combinable bit flags grouping countries, with None as the empty set.
 */
namespace TelreRex.Analytics.Core.Services;

[Flags]
public enum CountryGroups
{
    None = 0,
    /// <summary>
    /// Bits start at 1 &lt;&lt; 1, so Russia is 2 and Russia | Cis is 6, while bit 0 stays unset.
    /// </summary>
    Russia = 1 << 1,
    Cis = 1 << 2,
    America = 1 << 3,
    Asia = 1 << 4,
    Europa = 1 << 5
}
