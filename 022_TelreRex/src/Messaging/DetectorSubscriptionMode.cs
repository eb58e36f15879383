namespace TelreRex.Messaging
{
	/// <summary>
	/// Chooses which image, if any, comes with a detector notification.
	/// </summary>
	public enum DetectorSubscriptionMode
	{
		WithoutImage,
		WithSubstreamImage,
		WithMainstreamImage
	}
}
