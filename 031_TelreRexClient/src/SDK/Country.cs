namespace TelreRex.Client.SDK;

/// <summary>
/// The country of a licence plate, by its two-letter code (ISO 3166-1 alpha-2); two countries with one code are equal.
/// </summary>
public sealed class Country : IEquatable<Country>
{
    public Country(string alpha2Name)
    {
        Alpha2Name = alpha2Name ?? throw new ArgumentNullException(nameof(alpha2Name));
    }

    public string Alpha2Name { get; }

    public bool Equals(Country? other) => other is not null && string.Equals(Alpha2Name, other.Alpha2Name, StringComparison.OrdinalIgnoreCase);

    public override bool Equals(object? obj) => Equals(obj as Country);

    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Alpha2Name);

    public static bool operator ==(Country? left, Country? right) => left is null ? right is null : left.Equals(right);

    public static bool operator !=(Country? left, Country? right) => !(left == right);

    public override string ToString() => Alpha2Name;
}
