namespace TelreRex {
	/// <summary>
	/// The values follow from declaration order starting at 0, so inserting a member renumbers all
	/// the later ones.
	/// </summary>
	public enum CamStream {
		PrimaryVideo = 0,
		SecondaryVideo,
		Audio,
		Detector,
		// The client's camera-error reporter (031) names the streams so.
		SubStreamVideo = PrimaryVideo,
		DedicatedVideo = SecondaryVideo,
		AudioOnly = Audio,
		MotionDetector = Detector
	}
}
