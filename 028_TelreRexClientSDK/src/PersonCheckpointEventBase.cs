namespace TelreRex.Client.SDK;

/// <summary>
/// A change of a person-checkpoint session: its start, its stop or a person's record changed.
/// </summary>
public abstract class PersonCheckpointEventBase(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker);
