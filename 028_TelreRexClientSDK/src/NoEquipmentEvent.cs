namespace TelreRex.Client.SDK;

/// <summary>
/// A person without a piece of protective equipment, told with EquipmentConfidence percent.
/// </summary>
public abstract class NoEquipmentEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int EquipmentConfidence { get; set; }
}
