/*
 * Wraps a non-empty string as a radar identifier that can only be built through TryCreate. It
 * orders identifiers ordinally, and falls back to comparing type names when the other value is a
 * different kind of server identifier.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared;
/// <summary>
/// Собственный идентификатор радара
/// </summary>
[TypeConverter(typeof(RadarIdConverter))]
[JsonConverter(typeof(RadarIdJsonConverter))]
public sealed record RadarId : IServerId, IComparable<RadarId>
{
    private readonly string _id;

    private string InternalId => _id;

    private RadarId(string id)
    {
        _id = id;
    }

    /// <inheritdoc />
    public override string ToString() => InternalId;

    /// <summary>
    /// Пробует создать экземпляр класса радара
    /// </summary>
    /// <param name="s">Строковое представление</param>
    /// <param name="id">Сформированный класс</param>
    /// <returns>Флаг успешного формирования</returns>
    public static bool TryCreate(string s, [NotNullWhen(true)] out RadarId? id)
    {
        // Only null and empty input is rejected; whitespace-only strings pass and nothing is
        // trimmed.
        if (string.IsNullOrEmpty(s))
        {
            id = null;
            return false;
        }
        // The string is stored unchanged, so "R1" and "r1" become distinct identifiers.
        id = new RadarId(s);
        return true;
    }

    /// <inheritdoc />
    public int CompareTo(RadarId? other) => string.Compare(InternalId, other?.InternalId, CultureInfo.InvariantCulture, CompareOptions.Ordinal);

    /// <inheritdoc />
    public override int CompareTo(IServerId? other)
    {
        if (other is not RadarId rrm)
        {
            // Mixed kinds are ordered by type name, comparing "RadarId" against the other type's
            // name; a null other gives a positive result, because any string compares greater than
            // null.
            return string.Compare(nameof(RadarId), other?.GetType().Name, CultureInfo.InvariantCulture, CompareOptions.Ordinal);
        }
        // Two radar identifiers are compared by their stored strings in ordinal order.
        return CompareTo(rrm);
    }
}
