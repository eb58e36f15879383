namespace TelreRex.Client.SDK;

// The events of the code, QR verification and licence plate recognitions.

/// <summary>
/// A code seen by the code recognition, read with Confidence percent.
/// </summary>
public abstract class CodeRecognitionEvent(Marker channelMarker, Marker analyticsServerMarker)
	: ConfidenceEvent(channelMarker, analyticsServerMarker);

public class CodeRecognizedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: CodeRecognitionEvent(channelMarker, analyticsServerMarker), IRecognizedEvent
{
	public string Text { get; set; }
}

public class CodeUnrecognizedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: CodeRecognitionEvent(channelMarker, analyticsServerMarker);

public class CodeNotFoundEvent(Marker channelMarker, Marker analyticsServerMarker)
	: CodeRecognitionEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// A QR code read for verification.
/// </summary>
public abstract class QrVerificationEvent(Marker channelMarker, Marker analyticsServerMarker)
	: ConfidenceEvent(channelMarker, analyticsServerMarker);

public class QrVerificationRecognizedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: QrVerificationEvent(channelMarker, analyticsServerMarker), IRecognizedEvent
{
	public string Text { get; set; }
}

public class QrVerificationUnrecognizedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: QrVerificationEvent(channelMarker, analyticsServerMarker);

public class CarNumberRecognizedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: CarNumberEvent(channelMarker, analyticsServerMarker);

public class CarNumberUnrecognizedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: CarNumberEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// A car whose plate was not found.
/// </summary>
public class CarDetectedEvent(Marker channelMarker, Marker analyticsServerMarker)
	: CarNumberEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// A car passed PassesCount times (a repeated passage when IsRepeatedPassage).
/// </summary>
public class PassageExceededEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int PassesCount { get; set; }

	public string TraceId { get; set; }

	public bool IsRepeatedPassage { get; set; }
}
