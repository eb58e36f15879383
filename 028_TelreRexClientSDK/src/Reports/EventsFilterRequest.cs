/*
 * Carries filters for an events query: optional time bounds, channel markers, event and object
 * types given as Type values, a result count and a sort order. Pictures are requested by default.
 */
namespace TelreRex.Client.SDK.Reports;

public class EventsFilterRequest
{
    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public IReadOnlyList<Marker>? Channels { get; set; }

    public IReadOnlyList<Type>? EventTypes { get; set; }

    public IReadOnlyList<Type>? ObjectTypes { get; set; }

    public int? Count { get; set; }

    public bool? OrderByDescending { get; set; }

    public bool WithPictures { get; set; } = true;
}
