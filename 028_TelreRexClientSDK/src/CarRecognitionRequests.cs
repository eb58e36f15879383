namespace TelreRex.Client.SDK;

// The requests and responses of ICarRecognition's events and alarms.

/// <summary>
/// A car event search, adding the alarm conditions whose events are wanted.
/// </summary>
public class FindCarEventRequest : FindAutoEventRequest
{
    public IReadOnlyList<string> Conditions { get; set; }
}

public class LastCarNumberRecognitionRequest
{
    public IReadOnlyList<Marker> Markers { get; set; }

    public int Count { get; set; }

    public IReadOnlyList<RecognitionState> States { get; set; }
}

/// <summary>
/// New values for the number event ID.
/// </summary>
public class EditNumberRequest
{
    public string ID { get; set; }

    public string Number { get; set; }

    public MoveDirection MoveDirection { get; set; }

    public RecognitionState? State { get; set; }
}

public class EditCarNumberRequest : EditNumberRequest
{
    public string Country { get; set; }
}

/// <summary>
/// Alarms of cars (TraceIds) or of conditions (ConditionsIds) between StartTime and EndTime.
/// </summary>
public class FindCarAlarmEventsRequest
{
    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public int? Count { get; set; }

    public IReadOnlyList<Marker> Markers { get; set; }

    public IReadOnlyList<string> TraceIds { get; set; }

    public IReadOnlyList<string> ConditionsIds { get; set; }

    public bool OrderByDescending { get; set; }
}

public class FindCarAlarmResponse(IReadOnlyList<string> ids)
{
    public IReadOnlyList<string> Ids { get; } = ids;
}

public class GetCarAlarmEventsRequest(IReadOnlyList<string> ids, bool withImages = true)
{
    public IReadOnlyList<string> Ids { get; } = ids;

    public bool WithImages { get; } = withImages;
}

public class CarAlarmAppearanceResponse(IReadOnlyList<CarAlarmEvent> appearances)
{
    public IReadOnlyList<CarAlarmEvent> Appearances { get; } = appearances;
}
