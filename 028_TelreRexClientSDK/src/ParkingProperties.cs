namespace TelreRex.Client.SDK;

/// <summary>
///		Basic properties of parking event target
/// </summary>
public class ParkingProperties
{
	/// <summary>
	/// Sets no trace and Marker.Empty as the channel.
	/// </summary>
	public ParkingProperties(DateTime timestamp) 
		: this(timestamp, null, Marker.Empty)
	{
	}

	/// <summary>
	/// traceID may be null; no argument is validated.
	/// </summary>
	public ParkingProperties(DateTime timestamp, string? traceID, Marker channelMarker)
	{
		Timestamp = timestamp;

		TraceID = traceID;

		SourceChannel = channelMarker;
	}

	/// <summary>
	///		<inheritdoc cref="IAnalyticsEntity.Timestamp"/>
	/// </summary>
	public DateTime Timestamp { get; }

	public Marker SourceChannel { get; }

	/// <summary>
	///		Unique identifier for analytics event tracing
	/// </summary>
	public string? TraceID { get; }
}
