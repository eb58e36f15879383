using System;
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    #region Types
    
    /// <summary>
    /// The base type for objects detected by analytics
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public abstract class BaseAnalyticsObject {
        /// <summary>
        /// Discriminator property name; subclass constructors set Object to their own type name so
        /// readers can choose the concrete type.
        /// </summary>
        public const string EventTypeJsonPropertyName = "object";

        /// <summary>
        /// The type of detected object. Plugins must define: 
        /// 1. BaseObject3D - 3D Object;
        /// 2. VolumeObject3D - volumetric object.
        /// Other values - by default the object is 2D model.
        /// </summary>
        [JsonProperty(EventTypeJsonPropertyName)]
        public string Object { get; set; }

        /// <summary>
        /// Object ID. Used for object matching.
        /// </summary>
        [JsonProperty("id")]
        public Guid ID { get; set; }
        
        /// <summary>
        /// Bounding box. <br />
        /// Assumes normalized dimensions - [0; 1]x[0; 1].
        /// </summary>
        [JsonProperty("bounding_box")]
        public RectangleF BoundingBox { get; set; }

        /// <summary>
        /// Target trajectory description
        /// </summary>
        [JsonProperty("trajectory")]
        public ObjectTrajectory Trajectory { get; set; }
        /// <summary>
        /// Class type
        /// </summary>
        [JsonProperty("class_type")]
        public ObjectClassType ClassType { get; set; }

        /// <summary>
        /// Class identification confidence
        /// </summary>
        [JsonProperty("class_confidence")]
        public int? ClassConfidence { get; set; }
    }

    /// <summary>
    /// 2D objects detection and tracking
    /// </summary>
    public class AnalyticsObject : BaseAnalyticsObject {
        /// <summary>
        /// Each constructor overwrites the base value, so the most derived class name wins:
        /// VolumeObject3D reports "VolumeObject3D".
        /// </summary>
        public AnalyticsObject() => Object = nameof(AnalyticsObject);
    }

    /// <summary>
    /// 3D objects detection and tracking
    /// </summary>
    public class BaseObject3D : AnalyticsObject {
        /// <summary>
        /// Serialized despite the opt-in mode because the field carries JsonProperty; the same
        /// holds for the fields below.
        /// </summary>
        [JsonProperty("max_height")]
        public float MaxHeight;

        public BaseObject3D() => Object = nameof(BaseObject3D);
    }

    /// <summary>
    /// 3D volumetric objects detection and tracking such as smoke and fog
    /// </summary>
    public class VolumeObject3D : BaseObject3D {
        [JsonProperty("surface_area")]
        public float SurfaceArea;

        [JsonProperty("volume")]
        public float Volume;

        public VolumeObject3D() => Object = nameof(VolumeObject3D);
    }

    /// <summary>
    /// To fill in this object, you should calculate the footprint contours of objects moving in 2D or 3D space along the integrated
    /// algorithm coordinates. Current tasks do not require 3D precision, so we settled on projecting 3D coordinates. For the contour
    /// object we need to calculate:
    /// 1) total trajectory distance in meters,
    /// 2) overall lifetime,
    /// 3) average object speed in meters per second,
    /// 4) trajectory - enumeration of starting points for the contour segments in the coordinates of the integrated algorithm.
    /// </summary>
    public class ObjectTrajectory {
        /// <summary>
        /// Object movement distance between first visibility and disappearance
        /// </summary>
        public float Distance { get; set; }

        /// <summary>
        /// Object lifetime from first visibility to disappearance
        /// </summary>
        public TimeSpan Lifetime { get; set; }

        /// <summary>
        /// Average object speed from from first visibility to disappearance
        /// </summary>
        public float Speed { get; set; }

        /// <summary>
        /// Enumeration of points forming a trajectory (second version of representation).
        /// Since there may be gaps between the points that form the coordinates,
        /// in this version we form not a bent rectangle but an open line.
        /// </summary>
        public IReadOnlyList<PointF> Trajectory { get; set; }
    }
    
    #endregion
}
