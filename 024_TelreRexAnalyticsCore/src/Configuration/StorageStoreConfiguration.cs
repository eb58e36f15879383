/*
 * Holds storage settings: a Depth duration plus one config object per tracing kind and per event
 * kind. The constructor gives every one of these properties a fresh instance and sets Depth to 100
 * days, so a new configuration has no null entries. All setters are public, so callers may replace
 * or null any entry afterwards, and nothing here validates or reads the values.
 */
using System;

namespace TelreRex.Analytics.Core.Configuration
{
    public class StorageStoreConfiguration
    {
        /// <summary>
        /// Accepts any TimeSpan, zero or negative included; nothing in this class checks it.
        /// </summary>
        public TimeSpan Depth { get; set; }

        /// <summary>
        /// Face and human tracing use their own config types, unlike the event kinds below, which
        /// all share EventConfig.
        /// </summary>
        public FaceTracingConfig FaceTracing { get; set; }

        public HumanTracingConfig HumanTracing { get; set; }

        /// <summary>
        /// Paired kinds such as entered/exited and crossed in/out each get their own EventConfig,
        /// so the two directions are configured independently.
        /// </summary>
        public EventConfig IntrusionEntered { get; set; }
        public EventConfig IntrusionExited { get; set; }
        public EventConfig LineCrossedIn { get; set; }
        public EventConfig LineCrossedOut { get; set; }
        public EventConfig ObjectLeft { get; set; }
        public EventConfig ObjectRemoved { get; set; }
        public EventConfig Sabotage { get; set; }
        public EventConfig CounterIn { get; set; }
        public EventConfig CounterOut { get; set; }
        public EventConfig MotionDetected { get; set; }
        public EventConfig Heatmap { get; set; }
        public EventConfig FireDetected { get; set; }
        public EventConfig SmokeDetected { get; set; }
        public EventConfig LowSpeed { get; set; }
        public EventConfig HighSpeed { get; set; }
        public EventConfig WrongDirection { get; set; }
        public EventConfig Activity { get; set; }
        public EventConfig Inactivity { get; set; }
        public EventConfig FaceHiding { get; set; }
        public EventConfig WagonRecognized { get; set; }
        public EventConfig LicensePlates { get; set; }
        public EventConfig LoudSoundDetected { get; set; }
        public EventConfig ObjectDetected { get; set; }
        public EventConfig DeviceInactivity { get; set; }
        public EventConfig DeviceActivity { get; set; }
        public EventConfig NoFaceMaskDetected { get; set; }
        public EventConfig ObstacleAppeared { get; set; }
        public EventConfig ObstacleDisappeared { get; set; }
        public EventConfig MinObjectViolated { get; set; }
        public EventConfig MaxObjectViolated { get; set; }
        public EventConfig HumanInDangerDetected { get; set; }
        public EventConfig CodeRecognized { get; set; }
        public EventConfig AlarmEvents { get; set; }
        public EventConfig FakeFaceDetected { get; set; }
        public EventConfig SmokingDetected { get; set; }
        public EventConfig ObjectTypeDetected { get; set; }


        /// <summary>
        /// Creates a new instance for each property rather than reusing one object across several
        /// properties.
        /// </summary>
        public StorageStoreConfiguration()
        {
            // The default of 100 days equals 2,400 hours, or 8,640,000 seconds.
            Depth = TimeSpan.FromDays(100);
            FaceTracing = new FaceTracingConfig();
            HumanTracing = new HumanTracingConfig();
            IntrusionEntered = new EventConfig();
            IntrusionExited = new EventConfig();
            LineCrossedIn = new EventConfig();
            LineCrossedOut = new EventConfig();
            ObjectLeft = new EventConfig();
            ObjectRemoved = new EventConfig();
            Sabotage = new EventConfig();
            CounterIn = new EventConfig();
            CounterOut = new EventConfig();
            MotionDetected = new EventConfig();
            Heatmap = new EventConfig();
            FireDetected = new EventConfig();
            SmokeDetected = new EventConfig();
            LowSpeed = new EventConfig();
            HighSpeed = new EventConfig();
            WrongDirection = new EventConfig();
            Activity = new EventConfig();
            Inactivity = new EventConfig();
            FaceHiding = new EventConfig();
            WagonRecognized = new EventConfig();
            LicensePlates = new EventConfig();
            LoudSoundDetected = new EventConfig();
            ObjectDetected = new EventConfig();
            DeviceInactivity = new EventConfig();
            DeviceActivity = new EventConfig();
            NoFaceMaskDetected = new EventConfig();
            ObstacleAppeared = new EventConfig();
            ObstacleDisappeared = new EventConfig();
            MinObjectViolated = new EventConfig();
            MaxObjectViolated = new EventConfig();
            HumanInDangerDetected = new EventConfig();
            // Assignment order here differs from declaration order, but each property is set
            // exactly once, so the order has no effect.
            FakeFaceDetected = new EventConfig();
            CodeRecognized = new EventConfig();
            this.AlarmEvents = new EventConfig();
            SmokingDetected = new EventConfig();
            // This is the last of the 36 EventConfig properties; a newly declared event property
            // needs a matching line here, or it starts out null.
            ObjectTypeDetected = new EventConfig();
        }
    }
}
