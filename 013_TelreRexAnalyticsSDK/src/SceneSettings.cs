/*
 * Groups scene type, motion, speed and camera settings; the constructor sets indoor, automatic and
 * default values and creates a default camera.
 */
namespace TelreRex.Analytics.SDK
{
  public class SceneSettings
  {
    public SceneType SceneType { get; set; }
    public SceneMotion SceneMotion { get; set; }
    public SceneSpeed SceneSpeed { get; set; }
    public CameraSettings Camera { get; set; }

    public SceneSettings()
    {
      SceneType = SceneType.Indoor;
      SceneMotion = SceneMotion.Auto;
      SceneSpeed = SceneSpeed.Default;
      Camera = new CameraSettings();
    }
  }
}
