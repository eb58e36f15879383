namespace TelreRex.Client.SDK;

/// <summary>
/// Number events between StartTime and EndTime on the channels Markers, matching Number and
/// Direction when they are set; the first Count of them, newest first when OrderByDescending.
/// </summary>
public class FindNumberEventsRequest
{
    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public IReadOnlyList<Marker> Markers { get; set; }

    public string Number { get; set; }

    public MoveDirection Direction { get; set; }

    public int? Count { get; set; }

    public bool OrderByDescending { get; set; }
}

public class LastWagonNumberRecognitionRequest
{
    public IReadOnlyList<Marker> Markers { get; set; }

    public int Count { get; set; }
}
