namespace TelreRex.Client.SDK;

// The requests and responses of ICodeSearch, ICodeRecognition and ICovidVerification.

/// <summary>
/// A recognized code (or QR verification) as the server stored it.
/// </summary>
public class CodeAppearance : IAnalyticsEntity
{
    public string ID { get; set; }

    /// <summary>
    /// The kind of the server's event.
    /// </summary>
    public string EventName { get; set; }

    public DateTime StartTime { get; set; }

    public string Code { get; set; }

    public RecognitionState RecognitionState { get; set; }

    public Marker SourceMarker { get; set; }

    public Marker ServerMarker { get; set; }

    public VideoMessage Scene { get; set; }
}

public class CodeAppearanceResponse
{
    public IReadOnlyList<CodeAppearance> Appearances { get; set; }
}

/// <summary>
/// Code events between StartTime and EndTime on the channels Markers, matching Code, found or not
/// (IsFound, any when null); the first Count of them, newest first when OrderByDescending.
/// </summary>
public class FindCodeEventsRequest
{
    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public IReadOnlyList<Marker> Markers { get; set; }

    public string Code { get; set; }

    public bool? IsFound { get; set; }

    public int? Count { get; set; }

    public bool OrderByDescending { get; set; }
}

public class LastCodeRecognitionRequest
{
    public IReadOnlyList<Marker> Markers { get; set; }

    public int Count { get; set; }
}

/// <summary>
/// Alarms of codes (CodesIds) or of conditions (ConditionsIds) between StartTime and EndTime.
/// </summary>
public class FindAlarmEventsRequestBase
{
    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public int? Count { get; set; }

    public IReadOnlyList<Marker> Markers { get; set; }

    public IReadOnlyList<string> CodesIds { get; set; }

    public IReadOnlyList<string> ConditionsIds { get; set; }

    public bool OrderByDescending { get; set; }
}

public class FindCodeAlarmEventsRequest : FindAlarmEventsRequestBase;

public class FindVerificationEventsRequest : FindAlarmEventsRequestBase;

public class FindCodeAlarmResponse(IReadOnlyList<string> ids)
{
    public IReadOnlyList<string> Ids { get; } = ids;
}

public class FindVerificationResponse(IReadOnlyList<string> ids)
{
    public IReadOnlyList<string> Ids { get; } = ids;
}

public class GetCodeAlarmEventsRequest(IReadOnlyList<string> ids, bool withImages = true)
{
    public IReadOnlyList<string> Ids { get; } = ids;

    public bool WithImages { get; } = withImages;
}

public class GetVerificationEventsRequest(IReadOnlyList<string> ids, bool withImages = true)
{
    public IReadOnlyList<string> Ids { get; } = ids;

    public bool WithImages { get; } = withImages;
}

public class CodeAlarmAppearanceResponse(IReadOnlyList<CodeAlarmEvent> appearances)
{
    public IReadOnlyList<CodeAlarmEvent> Appearances { get; } = appearances;
}

public class VerificationAppearanceResponse(IReadOnlyList<QrVerificationAlarmEvent> appearances)
{
    public IReadOnlyList<QrVerificationAlarmEvent> Appearances { get; } = appearances;
}

public class AlarmConditionGroupsResponse(IReadOnlyList<AlarmConditionDescription> groups)
{
    public IReadOnlyList<AlarmConditionDescription> Groups { get; } = groups;
}

public class GetCodeGroupRequest(IReadOnlyList<string> ids)
{
    public IReadOnlyList<string> Ids { get; } = ids;
}

public class CodeGroupsResponse(IReadOnlyList<CodesGroup> groups)
{
    public IReadOnlyList<CodesGroup> Groups { get; } = groups;
}

public class GetCodeRequest(IReadOnlyList<string> ids)
{
    public IReadOnlyList<string> Ids { get; } = ids;
}

public class CodeResponse(IReadOnlyList<AlarmCodeDescription> codes)
{
    public IReadOnlyList<AlarmCodeDescription> Codes { get; } = codes;
}
