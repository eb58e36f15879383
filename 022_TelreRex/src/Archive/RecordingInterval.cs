/*
 * Describes a span of archive time together with the mask of content recorded in it, as an
 * immutable value. Equality compares begin, end and content, and the hash mixes the same three
 * fields, so equal intervals hash alike. Empty has MinValue at both ends and None content, so its
 * IsEmpty is true.
 */
using System.Diagnostics;
using TelreRex.Utils;

namespace TelreRex.Archive;

[DebuggerDisplay("{BeginTime.TimeOfDay} - {EndTime.TimeOfDay} {Contents}")]
public struct RecordingInterval : IEquatable<RecordingInterval>
{
    /// <summary>Пустой интервал.</summary>
    public static readonly RecordingInterval Empty = new(DateTime.MinValue, DateTime.MinValue, RecordingContent.None);

    /// <summary>
    /// No check is made here. An end earlier than the begin is accepted and simply makes IsEmpty
    /// true.
    /// </summary>
    public RecordingInterval(DateTime beginTime, DateTime endTime, RecordingContent contents)
    {
        BeginTime = beginTime;
        EndTime = endTime;
        Contents = contents;
    }

    /// <summary>Дата и время начала интервала в архиве.</summary>
    public DateTime BeginTime { get; }

    /// <summary>Дата и время окончания интервала в архиве.</summary>
    public DateTime EndTime { get; }

    /// <summary>Состав интервала записи.</summary>
    public RecordingContent Contents { get; }

    /// <summary>Фрагмент пуст если <see cref="EndTime"/> меньше или равен <see cref="BeginTime"/>
    /// или если маска <see cref="Contents"/> равна <see cref="RecordingContent.None"/>.</summary>
    public bool IsEmpty => BeginTime >= EndTime || Contents == RecordingContent.None;

    public static bool operator ==(RecordingInterval p1, RecordingInterval p2)
    {
        return p1.Equals(p2);
    }

    public static bool operator !=(RecordingInterval p1, RecordingInterval p2)
    {
        return !(p1 == p2);
    }

    public override bool Equals(object? obj)
    {
        if (!(obj is RecordingInterval))
        {
            return false;
        }
        var p = (RecordingInterval)obj;
        return Equals(p);
    }

    public bool Equals(RecordingInterval other)
    {
        // Contents go through the static object.Equals, which boxes both enum values and compares
        // them by value.
        return BeginTime.Equals(other.BeginTime) && EndTime.Equals(other.EndTime) && Equals(Contents, other.Contents);
    }

    public override int GetHashCode()
    {
        // Lets the multiplications by 397 wrap on overflow instead of throwing when checked
        // arithmetic is on.
        unchecked
        {
            var hashCode = BeginTime.GetHashCode();
            hashCode = (hashCode * 397) ^ EndTime.GetHashCode();
            // Only the low byte of Contents enters the hash. Equal intervals still produce equal
            // hashes.
            hashCode = (hashCode * 397) ^ (byte)Contents;
            return hashCode;
        }
    }
}
