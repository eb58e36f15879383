/*
 * Scene, camera and general settings that wrap the detector list into one AnalyticsSettings
 * object. The three enums use TolerantEnumConverter for Json.NET serialization. The constructors
 * give every nested object a default instance, except the process mask.
 */
using System.Collections.Generic;
using TelreRex.Analytics.SDK.JsonConverters;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK.Types
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum CameraFieldOfView
    {
        Normal,
        WideAngle,
        FishEye
    }

    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum SceneType
    {
        Indoor,
        Outdoor,
    }

    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum CameraView
    {
        Horizontal,
        Overhead,
        Angle
    }

    public class CameraSettings
    {
        public CameraFieldOfView FieldOfView { get; set; }

        public CameraView CameraView { get; set; }

        public int InstallationHeight { get; set; }

        /// <summary>
        /// Defaults are a normal field of view, an angled view and an installation height of 3.
        /// </summary>
        public CameraSettings()
        {
            FieldOfView = CameraFieldOfView.Normal;
            CameraView = CameraView.Angle;
            InstallationHeight = 3;
        }
    }

    public class SceneSettings
    {
        public SceneType SceneType { get; set; }

        public CameraSettings Camera { get; set; }

        public SceneSettings()
        {
            SceneType = SceneType.Indoor;
            Camera = new CameraSettings();
        }
    }

    public class GeneralSettings
    {
        /// <summary>
        /// A two-dimensional byte grid; it is null by default, and nothing here fixes its size.
        /// </summary>
        public byte[,] ProcessMask { get; set; }

        public GeneralSettings()
        {
            ProcessMask = null;
        }
    }

    public class AnalyticsSettings
    {
        public SceneSettings Scene { get; set; }

        public GeneralSettings General { get; set; }

        /// <summary>
        /// Typed as the abstract base, so one list can hold any mix of detector settings
        /// subclasses.
        /// </summary>
        public IList<DetectorSettings> Detectors { get; set; }

        /// <summary>
        /// Assigns all three members, so a new instance never has null Scene, General or Detectors.
        /// </summary>
        public AnalyticsSettings()
        {
            Detectors = new List<DetectorSettings>();
            Scene = new SceneSettings();
            General = new GeneralSettings();
        }
    }
}
