/*
 * Carries the filter settings for a class-counting events query. Every setting is nullable except
 * WithPictures, which starts as true.
 */
namespace TelreRex.Client.SDK.Reports;

public class ClassCountingEventsFilterRequest
{
    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public IReadOnlyList<string>? Conditions { get; set; }

    public int? Count { get; set; }

    public bool? OrderByDescending { get; set; }

    public bool WithPictures { get; set; } = true;
}
