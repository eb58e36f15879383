/*
 * Wraps a 32-bit dongle number that is shown and parsed as hex text and is used by JSON and type
 * conversion.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text.Json.Serialization;

namespace TelreRex.Guardant.Domain;

[JsonConverter(typeof(DongleIdJsonConverter))]
[TypeConverter(typeof(DongleIdConverter))]
/// <summary>
/// Идентификатор гарданта (назывался dongle ранее)
/// </summary>
public readonly record struct DongleId(uint InternalId) : IComparable<DongleId>
{
    /// <summary>
    /// Gives uppercase hex with no prefix; for example, 255 gives "FF".
    /// </summary>
    public override string ToString() => InternalId.ToString("X");
    public int CompareTo(DongleId other) => InternalId.CompareTo(other.InternalId);

    public static bool TryParse(string s, out DongleId dongleId)
    {
        if (uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var internalId))
        {
            dongleId = new DongleId(internalId);
            return true;
        }

        // On failure the out value is id 0, so callers must check the return value.
        dongleId = new DongleId(0);
        return false;
    }
}
