/*
 * Stores an access level on a 0–12 user scale while accepting and emitting a 0–120 server scale,
 * converting in both directions through Server2App and App2Server. Server values round up to the
 * next tenth below 101, 101 through 119 collapse to 11, and 120 becomes 12. Comparison, equality
 * and hashing all use the user-scale value, and JSON carries the server value as a string.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using TelreRex.Enterprise.Domain.Shared.Properties;

namespace TelreRex.Enterprise.Domain.Shared.Security;

[JsonConverter(typeof(AccessLevelJsonConverter))]
public struct AccessLevel : IComparable<AccessLevel>, IEquatable<AccessLevel>
{
    /// <summary>
    /// Holds the user-scale level, 0 through 12; 12 (server 120) is the unavailable level.
    /// </summary>
    private readonly int _level;

    private const int MinClientRightLevel = 0;
    private const int MaxClientRightLevel = 12;
    private const int MaxClientDominationRightLevel = 11;
    private const int MaxClientNVRRightLevel = 12;

    private const int MinServerRightLevel = 0;
    private const int MaxServerRightLevel = 120;
    private const int MaxServerDominationRightLevel = 101;
    private const int MaxServerNVRRightLevel = 120;

    /// <summary>
    /// IsMax holds for both 11 and 12, so TryIncrement refuses from either.
    /// </summary>
    public bool IsMax => _level >= MaxClientDominationRightLevel;
    /// <summary>
    /// Levels 0 and 1 both count as min, so TryDecrement never steps below 1.
    /// </summary>
    public bool IsMin => _level <= 1;
    public bool IsRoot => _level == MaxClientDominationRightLevel;
    public bool IsUnavailable => _level > MaxClientDominationRightLevel;

    public static readonly AccessLevel ZeroLevel = new(0);
    public static readonly AccessLevel MaxDominationLevel = new(MaxServerDominationRightLevel);
    public static readonly AccessLevel MaxNVRLevel = new(MaxServerNVRRightLevel);
    public static readonly AccessLevel MaxUserLevel = new(100);

    /// <exception cref="ArgumentException"><paramref name="value"/> вне диапазона <see cref="MinServerRightLevel"/> и <see cref="MaxServerRightLevel"/>.</exception>
    public AccessLevel(int value) => _level = Server2App(value);

    public string ToUserFriendlyString() => _level.ToString();

    /// <summary>
    /// Prints the server value, so a level built from 120 prints 101, because App2Server maps user
    /// 12 to 101.
    /// </summary>
    public override string ToString() => App2Server(_level).ToString();

    public readonly int ToServerValue() => App2Server(_level);

    public readonly int ToUserFriendlyValue() => _level;

    /// <exception cref="ArgumentException"><paramref name="level"/> вне диапазона <see cref="MinClientRightLevel"/> и <see cref="MaxClientRightLevel"/>.</exception>
    public static AccessLevel FromUserFriendlyValue(int level) => new(App2Server(level));

    /// <summary>
    /// Throws FormatException from int.Parse on non-numeric text and ArgumentException from the
    /// constructor when the number is out of range.
    /// </summary>
    public static AccessLevel Parse(string value) => new(int.Parse(value));

    public static bool TryParse(string? s, out AccessLevel accessLevel)
    {
        // Only the integer parse is guarded; a numeric string outside 0..120 still throws
        // ArgumentException from the constructor.
        if (int.TryParse(s, out int newValue))
        {
            accessLevel = new AccessLevel(newValue);
            return true;
        }

        accessLevel = ZeroLevel;
        return false;
    }

    public int CompareTo(AccessLevel other) => _level.CompareTo(other._level);
    public bool Equals(AccessLevel other) => _level == other._level;

    public override bool Equals(object? obj)
    {
        if (obj is null) return false;
        return obj is AccessLevel rights && Equals(rights);
    }

    public override int GetHashCode() => _level;

    public static bool operator >(AccessLevel x, AccessLevel y) => x._level > y._level;
    public static bool operator <(AccessLevel x, AccessLevel y) => x._level < y._level;
    public static bool operator >=(AccessLevel x, AccessLevel y) => x._level >= y._level;
    public static bool operator <=(AccessLevel x, AccessLevel y) => x._level <= y._level;
    public static bool operator ==(AccessLevel x, AccessLevel y) => x._level == y._level;
    public static bool operator !=(AccessLevel x, AccessLevel y) => x._level != y._level;

    public bool TryIncrement(out AccessLevel newValue)
    {
        if (IsMax)
        {
            newValue = ZeroLevel;
            return false;
        }

        // Steps on the user scale and converts back: 1 goes through server 20 to 2, and 10 goes
        // through 101 to 11.
        newValue = new AccessLevel(App2Server(_level + 1));
        return true;
    }

    public bool TryDecrement(out AccessLevel newValue)
    {
        if (IsMin)
        {
            newValue = ZeroLevel;
            return false;
        }

        // Decrementing from 2 passes server 1 and lands on 1, where IsMin then blocks further
        // steps.
        newValue = new AccessLevel(App2Server(_level - 1));
        return true;
    }

    private static int Server2App(int value)
    {
        if (value is > MaxServerRightLevel or < MinServerRightLevel)
            throw new ArgumentException(string.Format(Resource.AccessLevelException, MinClientRightLevel, MaxServerRightLevel), nameof(value));

        // These bands are checked before the rounding below, which would otherwise turn 111
        // through 119 into 12.
        if (value >= MaxServerNVRRightLevel)
            return MaxClientNVRRightLevel;

        if (value >= MaxServerDominationRightLevel)
            return MaxClientDominationRightLevel;

        // Симмулируем вычисление дроблей чисел
        int remainder = value % 10;
        value /= 10;
        if (remainder > 0)
            value++;

        return Math.Max(value, MinClientRightLevel);
    }

    private static int App2Server(int value)
    {
        if (value is > MaxClientRightLevel or < MinClientRightLevel)
            throw new ArgumentException(string.Format(Resource.AccessLevelException, MinClientRightLevel, MaxClientRightLevel), nameof(value));

        // User levels 11 and 12 both map to server 101.
        if (value >= MaxClientDominationRightLevel)
            return MaxServerDominationRightLevel;

        // 0 and 1 pass through unscaled, so user 1 is server 1 rather than 10; Server2App(1) still
        // rounds back to 1.
        if (value > 1)
            value *= 10;

        return value;
    }
}

public class AccessLevelJsonConverter : JsonConverter<AccessLevel>
{
    /// <summary>
    /// The token must be a JSON string holding the server value; a non-numeric string raises
    /// JsonException.
    /// </summary>
    public override AccessLevel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => !AccessLevel.TryParse(reader.GetString(), out AccessLevel accessLevel) ? throw new JsonException() : accessLevel;


    /// <summary>
    /// Writes the server value as a string, matching what Read expects.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, AccessLevel value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString());
}
