/*
 * Immutable pan/tilt and zoom start speeds that the session's speed ramp reads as percentages;
 * Default is 1 percent for each.
 */
namespace TelreRex.ptz {
	public readonly struct PTZUserPreferences {
		public PTZUserPreferences(int panTiltSpeed, int zoomSpeed) {
			PanTiltSpeed = panTiltSpeed;
			ZoomSpeed = zoomSpeed;
		}

		public static readonly PTZUserPreferences Default = new PTZUserPreferences(1, 1);

		public int PanTiltSpeed { get; }

		public int ZoomSpeed { get; }
	}
}
