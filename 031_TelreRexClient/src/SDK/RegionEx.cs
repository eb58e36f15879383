namespace TelreRex.Client.SDK;

/// <summary>
/// Reads the country code that events and searches carry as text.
/// </summary>
public static class RegionEx
{
    /// <summary>
    /// The known country with this code, a new one for another code, null for no code.
    /// </summary>
    public static Country? Convert(this string? alpha2Name)
    {
        if (string.IsNullOrWhiteSpace(alpha2Name))
        {
            return null;
        }

        var code = alpha2Name.Trim();
        return Countries.AllCountries().FirstOrDefault(c => string.Equals(c.Alpha2Name, code, StringComparison.OrdinalIgnoreCase))
               ?? new Country(code.ToUpperInvariant());
    }
}
