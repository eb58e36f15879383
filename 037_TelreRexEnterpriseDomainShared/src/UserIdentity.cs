/*
 * Pairs a user id with a domain-qualified name, and makes the name round-trip as text for JSON and
 * TypeConverter binding by parsing through DomainHelper and printing in backslash form. Names
 * compare ordinally by domain, then by name.
 */
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared;

public record UserIdentity(UserId Id, UserName UserName);

[JsonConverter(typeof(UserNameJsonConverter))]
[TypeConverter(typeof(UserNameConverter))]
public sealed record UserName(string Domain, string Name) : IComparable<UserName>
{
    public static readonly UserName Empty = new(string.Empty, string.Empty);

    public bool IsApproximatelyEqual(UserName other) => Name == other.Name && (Domain == other.Domain || string.IsNullOrEmpty(Domain) || string.IsNullOrEmpty(other.Domain));

    public static UserName Parse(string s)
    {
        DomainHelper.TryGetDomain(s, out string domain, out string userName);

        return new UserName(domain, userName);
    }

    public static UserName CreateFromEnvironment() => new(Environment.UserDomainName, Environment.UserName);

    public UserName DiscardDomain() => new(string.Empty, Name);

    public override string ToString() => string.IsNullOrEmpty(Domain) ? Name : Domain + "\\" + Name;

    public int CompareTo(UserName? other)
    {
        // A null other compares as smaller, since string.Compare orders null before any string.
        int domaineComparisonResult = string.Compare(Domain, other?.Domain, StringComparison.Ordinal);
        return domaineComparisonResult == 0 ? string.Compare(Name, other?.Name, StringComparison.Ordinal) : domaineComparisonResult;
    }
}

public sealed class UserNameJsonConverter : JsonConverter<UserName>
{
    public override UserName Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => UserName.Parse(reader.GetString() ?? throw new JsonException());

    public override void Write(Utf8JsonWriter writer, UserName value, JsonSerializerOptions options) => 
        writer.WriteStringValue(value.ToString());
}


public sealed class UserNameConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type? sourceType)
        => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object? ConvertFrom(ITypeDescriptorContext? context, System.Globalization.CultureInfo? culture, object? value)
    {
        if (value is string s)
            return UserName.Parse(s);
        // Non-string values go to the base converter, which throws NotSupportedException for types
        // it cannot handle.
        return base.ConvertFrom(context, culture, value) ?? throw new NotSupportedException();
    }
}
