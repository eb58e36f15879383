namespace TelreRex.Messaging
{
	/// <summary>
	/// Chooses which image, if any, comes with a detector notification.
	/// </summary>
	public enum DetectorSubscriptionMode
	{
		WithoutImage,
		WithSubstreamImage,
		WithMainstreamImage,
		// ConfigGUI's (012) name: the notifications with their zones and depth data, without image.
		SetZones = WithoutImage
	}
}
