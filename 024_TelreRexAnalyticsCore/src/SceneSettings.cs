/*
 * Sets scene type, motion, speed and camera settings, defaulting to an indoor scene with default
 * motion and speed and a new CameraSettings carrying its own defaults.
 */
namespace TelreRex.Analytics.Core
{
	public class SceneSettings
	{
		public SceneType SceneType
		{
			get;
			set;
		}

		public MotionType SceneMotion
		{
			get;
			set;
		}

		public SpeedType SceneSpeed
		{
			get;
			set;
		}

		public CameraSettings Camera
		{
			get;
			set;
		}

		public SceneSettings()
		{
			SceneType = SceneType.Indoor;
			SceneMotion = MotionType.Default;
			SceneSpeed = SpeedType.Default;
			Camera = new CameraSettings();
		}
	}
}
