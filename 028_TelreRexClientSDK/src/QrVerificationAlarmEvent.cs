namespace TelreRex.Client.SDK;

/// <summary>
/// The outcome of checking a QR certificate that a code event (CauseEventID) read.
/// </summary>
public class QrVerificationAlarmEvent(Marker channelMarker, Marker analyticsServerMarker)
	: AlarmEvent(channelMarker, analyticsServerMarker)
{
	public QrVerificationData VerificationData { get; set; }

	public QrVerificationStatus Status { get; set; }
}
