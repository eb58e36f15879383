namespace TelreRex.Client.SDK;

// The events of the scene detectors: motion, zones, lines, counters, left objects, fire and smoke,
// sound, sabotage of the camera, speed, and the other states of the picture. They carry no more
// than an analytics event, but for the zone, the speed and the text.

/// <summary>
/// An analytics event the client does not know.
/// </summary>
public class UnknownAnalyticsEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// Motion of the motion detector; Create makes the start of motion.
/// </summary>
public abstract class MotionEventBase(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public static MotionEventBase? Create(Marker channelMarker, Marker analyticsServerMarker, bool isStart) =>
		isStart ? new MotionStartedEvent(channelMarker, analyticsServerMarker) : null;
}

public class MotionStartedEvent(Marker channelMarker, Marker analyticsServerMarker) : MotionEventBase(channelMarker, analyticsServerMarker);

public class MotionDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class RealtimeHeatmapEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class DepthMapOneFrameEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// AreaID counts the detector's zones from 1.
/// </summary>
public class IntrusionEnteredEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int AreaID { get; set; }
}

/// <summary>
/// AreaID counts the detector's zones from 1.
/// </summary>
public class IntrusionExitedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int AreaID { get; set; }
}

/// <summary>
/// AreaID counts the detector's zones from 1.
/// </summary>
public class ActiveAreaEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int AreaID { get; set; }
}

/// <summary>
/// AreaID counts the detector's zones from 1.
/// </summary>
public class InactiveAreaEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int AreaID { get; set; }
}

public class LineCrossedInEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class LineCrossedOutEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class CounterInEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class CounterOutEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class ObjectLeftEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class ObjectRemovedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class FireDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : ConfidenceEvent(channelMarker, analyticsServerMarker);

public class SmokeDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : ConfidenceEvent(channelMarker, analyticsServerMarker);

public class SmokingDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class LoudSoundEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// A person stayed LoiteringTime in zone AreaID (counted from 1).
/// </summary>
public class LoiteringEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public int AreaID { get; set; }

	public TimeSpan LoiteringTime { get; set; }
}

public class DefocusedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class FlashedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class DarkenedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class LightsOnEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class LightsOffEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class LossOfVideoEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class SceneChangedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class WrongDirectionDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// An object moving slower or faster than the detector allows, at Speed.
/// </summary>
public abstract class SpeedDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public Speed Speed { get; set; }
}

public class LowSpeedDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : SpeedDetectedEvent(channelMarker, analyticsServerMarker);

public class HighSpeedDetectedEvent(Marker channelMarker, Marker analyticsServerMarker) : SpeedDetectedEvent(channelMarker, analyticsServerMarker);

public class DeviceActivatedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class DeviceInactivatedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class ObstacleAppearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class ObstacleDisappearedEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class HumanInDangerEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker);

public class MinObjectViolatedEvent(Marker channelMarker, Marker analyticsServerMarker) : FigureEvent(channelMarker, analyticsServerMarker);

public class MaxObjectViolatedEvent(Marker channelMarker, Marker analyticsServerMarker) : FigureEvent(channelMarker, analyticsServerMarker);

public class MinVolumeViolatedEvent(Marker channelMarker, Marker analyticsServerMarker) : Data3DViolatedEvent(channelMarker, analyticsServerMarker);

public class MaxVolumeViolatedEvent(Marker channelMarker, Marker analyticsServerMarker) : Data3DViolatedEvent(channelMarker, analyticsServerMarker);

public class MinAreaViolatedEvent(Marker channelMarker, Marker analyticsServerMarker) : Data3DViolatedEvent(channelMarker, analyticsServerMarker);

public class MaxAreaViolatedEvent(Marker channelMarker, Marker analyticsServerMarker) : Data3DViolatedEvent(channelMarker, analyticsServerMarker);

public class MinHeightViolatedEvent(Marker channelMarker, Marker analyticsServerMarker) : Data3DViolatedEvent(channelMarker, analyticsServerMarker);

public class MaxHeightViolatedEvent(Marker channelMarker, Marker analyticsServerMarker) : Data3DViolatedEvent(channelMarker, analyticsServerMarker);

public class MinClassViolatedEvent(Marker channelMarker, Marker analyticsServerMarker) : ClassViolatedEvent(channelMarker, analyticsServerMarker);

public class MaxClassViolatedEvent(Marker channelMarker, Marker analyticsServerMarker) : ClassViolatedEvent(channelMarker, analyticsServerMarker);

/// <summary>
/// A text that an integrated system sent with a camera's picture.
/// </summary>
public class TextIntegrationEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public string Text { get; set; }
}

/// <summary>
/// A reading of a Femto sensor, as the sensor sends its values.
/// </summary>
public class FemtoStatusEvent(Marker channelMarker, Marker analyticsServerMarker) : AnalyticsEvent(channelMarker, analyticsServerMarker)
{
	public string Temperature { get; set; }

	public string Value1 { get; set; }

	public string Value2 { get; set; }

	public string Value3 { get; set; }

	public string Value4 { get; set; }
}
