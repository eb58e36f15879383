namespace TelreRex.Client.SDK;

/// <summary>
/// The plate countries that the client offers.
/// </summary>
public static class Countries
{
    public static Country Ru { get; } = new("RU");
    public static Country By { get; } = new("BY");
    public static Country Kz { get; } = new("KZ");
    public static Country Ua { get; } = new("UA");
    public static Country De { get; } = new("DE");
    public static Country Pl { get; } = new("PL");
    public static Country Es { get; } = new("ES");
    public static Country It { get; } = new("IT");

    public static IReadOnlyList<Country> AllCountries() => new[] { Ru, By, Kz, Ua, De, Pl, Es, It };
}
