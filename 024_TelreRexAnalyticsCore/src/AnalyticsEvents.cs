/*
 * Defines the event and data types that analytics results carry: per-object events derived from
 * ObjectRelatedEvent, frame-wide events derived from FrameEvent, service-level interval events,
 * heat-map matrices, and parking and number-recognition records. Most classes add no members, so
 * the class itself is the information. Consumers tell events apart with type tests, as
 * FrameImageCollection does when it picks a crop. Because those tests match base types too, moving
 * a class in the hierarchy changes which checks it passes. Number-recognition events share an ID,
 * text, confidence and direction; the plate and wagon branches add their own fields.
 */
using System;

namespace TelreRex.Analytics.Core
{
	/// <summary>
	/// Marker type: it carries only what ObjectRelatedEvent carries, and its class is what sets it
	/// apart, as with the other member-less events here.
	/// </summary>
	public class TrainDisappearedEvent : ObjectRelatedEvent
	{
		public TrainDisappearedEvent()
		{
		}
	}
	public class PetAppearedEvent : ObjectRelatedEvent
	{
		public PetAppearedEvent()
		{
		}
	}
	public class PetDisappearedEvent : ObjectRelatedEvent
	{
		public PetDisappearedEvent()
		{
		}
	}
	public class BirdAppearedEvent : ObjectRelatedEvent
	{
		public BirdAppearedEvent()
		{
		}
	}
	public class BirdDisappearedEvent : ObjectRelatedEvent
	{
		public BirdDisappearedEvent()
		{
		}
	}
	public class StockAppearedEvent : ObjectRelatedEvent
	{
		public StockAppearedEvent()
		{
		}
	}
	public class StockDisappearedEvent : ObjectRelatedEvent
	{
		public StockDisappearedEvent()
		{
		}
	}
	public class AirplaneAppearedEvent : ObjectRelatedEvent
	{
		public AirplaneAppearedEvent()
		{
		}
	}
	public class AirplaneDisappearedEvent : ObjectRelatedEvent
	{
		public AirplaneDisappearedEvent()
		{
		}
	}
	/// <summary>
	/// FrameImageCollection crops this event as a square with factor 2, so changing its base class
	/// changes its crop.
	/// </summary>
	public class ObjectDetectedEvent : ObjectRelatedEvent
	{
		public ObjectDetectedEvent() { }
	}
	public class ObjectAppearedEvent : ObjectRelatedEvent
	{
		public ObjectAppearedEvent() { }
	}
	public class ObjectDisappearedEvent : ObjectRelatedEvent
	{
		public ObjectDisappearedEvent() { }
	}

	public class CodeDetectedEvent : ObjectRelatedEvent
	{
		public CodeDetectedEvent() { }
	}
	public class CodeAppearedEvent : ObjectRelatedEvent
	{
		public CodeAppearedEvent() { }
	}
	public class CodeDisappearedEvent : ObjectRelatedEvent
	{
		public CodeDisappearedEvent() { }
	}

	/// <summary>
	/// FrameImageCollection crops this event as a square with factor 3.
	/// </summary>
	public class SmokingDetectedEvent : ObjectRelatedEvent
	{
		public SmokingDetectedEvent() { }
	}

	/// <summary>
	/// Derives from FrameEvent and not from ObjectRelatedEvent, so FrameResult.FindRelatedObject
	/// cannot be called with it.
	/// </summary>
	public class FaceHiddenEvent : FrameEvent
	{
		public FaceHiddenEvent() { }
	}

	/// <summary>
	/// Max and Min subclasses share these fields and add none, so only the runtime type tells them
	/// apart.
	/// </summary>
	public class ObjectViolatedEvent : FrameEvent
	{
		/// <summary>
		/// Starts at 0 until a producer sets it.
		/// </summary>
		public int ObjectCount { get; set; } = 0;

		public Shape Shape { get; set; }

		/// <summary>
		/// Nullable, so consumers must handle an event that carries no weight.
		/// </summary>
		public float? ObjectWeight { get; set; }

		public System.Drawing.Color Color { get; set; }

		public ObjectViolatedEvent() { }
	}

	public class MaxObjectViolatedEvent : ObjectViolatedEvent
	{
		public MaxObjectViolatedEvent() { }
	}

	public class MinObjectViolatedEvent : ObjectViolatedEvent
	{
		public MinObjectViolatedEvent() { }
	}

	public class ObstacleAppearedEvent : ObjectRelatedEvent
	{
		public ObstacleAppearedEvent() { }
	}
	public class ObstacleDisappearedEvent : ObjectRelatedEvent
	{
		public ObstacleDisappearedEvent() { }
	}

	/// <summary>
	/// Abstract with a protected constructor, so it only exists as NoFaceMaskEvent or
	/// NoHardhatEvent, and one test against this type matches both.
	/// </summary>
	public abstract class PersonalControlEvent : ObjectRelatedEvent
	{
		protected PersonalControlEvent() { }
	}
	public class NoFaceMaskEvent : PersonalControlEvent
	{
		public NoFaceMaskEvent() { }
	}
	public class NoHardhatEvent : PersonalControlEvent
	{
		public NoHardhatEvent() { }
	}

	public class HumanInDangerEvent : ObjectRelatedEvent
	{
		public HumanInDangerEvent() { }
	}

	/// <summary>
	/// Zone and device subclasses reuse ObjectNumber; the type alone says whether a zone or a
	/// device changed state.
	/// </summary>
	public class ActivityEvent : FrameEvent
	{
		public int ObjectNumber { get; set; }

		public ActivityEvent() { }
	}

	public class ZoneInactiveEvent : ActivityEvent
	{
		public ZoneInactiveEvent() { }
	}

	public class ZoneActiveEvent : ActivityEvent
	{
		public ZoneActiveEvent() { }
	}

	public class DeviceInactiveEvent : ActivityEvent
	{
		public DeviceInactiveEvent() { }
	}

	public class DeviceActiveEvent : ActivityEvent
	{
		public DeviceActiveEvent() { }
	}

	/// <summary>
	/// Derives from ServiceEvent rather than FrameEvent; it describes a time window given by Start
	/// and Period together with a float Activity value.
	/// </summary>
	public class ActivityUpdateIntervalEvent : ServiceEvent
	{
		public DateTime Start { get; set; }
		public TimeSpan Period { get; set; }
		public float Activity { get; set; }
		public int ObjectNumber { get; set; }

		public ActivityUpdateIntervalEvent() { }
	}

	public class ZoneActivityUpdateIntervalEvent : ActivityUpdateIntervalEvent
	{
		public ZoneActivityUpdateIntervalEvent() { }
	}

	public class DeviceActivityUpdateIntervalEvent : ActivityUpdateIntervalEvent
	{
		public DeviceActivityUpdateIntervalEvent() { }
	}

	/// <summary>
	/// Shared base for recognized and unrecognized codes, so both carry Confidence and Text.
	/// </summary>
	public abstract class CodeRecognitionEvent : ObjectRelatedEvent
	{
		public int Confidence { get; set; }
		public string Text { get; set; }

		protected CodeRecognitionEvent() { }
	}

	public class CodeRecognizedEvent : CodeRecognitionEvent
	{
		public CodeRecognizedEvent() { }
	}
	public class CodeUnrecognizedEvent : CodeRecognitionEvent
	{
		public CodeUnrecognizedEvent() { }
	}

	public class FakeFaceDetectedEvent : ObjectRelatedEvent
	{
		public FakeFaceDetectedEvent() { }
	}

	/// <summary>
	/// Holds a matrix as a flat array; nothing here ties the length of Data to Width and Height.
	/// </summary>
	public class FloatMatrix
	{
		public int Width { get; set; }
		public int Height { get; set; }
		public float[] Data { get; set; }
	}

	/// <summary>
	/// Adds the time window, Start and Period, that the matrix values cover.
	/// </summary>
	public class HeatMapData : FloatMatrix
	{
		public DateTime Start { get; set; }
		public TimeSpan Period { get; set; }

		public HeatMapData() { }
	}

	public class HeatMapVecData : HeatMapData
	{
		public HeatMapVecData() { }
	}

	public class FaceIdentifiedEvent : ObjectRelatedEvent
	{
		public Guid PersistentID { get; set; }

		public FaceIdentifiedEvent() { }
	}

	public class FaceNotIdentifiedEvent : ObjectRelatedEvent
	{
		public FaceNotIdentifiedEvent() { }
	}

	/// <summary>
	/// NumberID becomes the TraceID of a ParkingTrackingEvent built from a plate event.
	/// </summary>
	public abstract class NumberRecognitionEvent : FrameEvent
	{
		public Guid NumberID { get; set; }
		public string Number { get; set; }
		public int Confidence { get; set; }
		public MovingDirection Direction { get; set; }

		protected NumberRecognitionEvent() { }
	}

	/// <summary>
	/// FrameImageCollection inflates the crop region of these events by a factor of 2, except for
	/// LicensePlateNumberNotFoundEvent.
	/// </summary>
	public abstract class LicensePlateEvent : NumberRecognitionEvent
	{
		public string Country { get; set; }

		public float Speed { get; set; }

		protected LicensePlateEvent() { }
	}

	/// <summary>
	/// Sealed, and the only plate event that ParkingTrackingEvent marks as recognized.
	/// </summary>
	public sealed class LicensePlateRecognizedEvent : LicensePlateEvent
	{
		public CarProperties Car { get; set; }

		public ObjectClassType ClassType { get; set; }

		public LicensePlateRecognizedEvent() { }
	}

	public class LicensePlateNotRecognizedEvent : LicensePlateEvent
	{
		public LicensePlateNotRecognizedEvent() { }
	}

	// Clone of LicensePlateNotRecognizedEvent.
	public sealed class LicensePlateNumberNotFoundEvent : LicensePlateNotRecognizedEvent
	{
		/// <summary>
		/// It is a LicensePlateNotRecognizedEvent and a LicensePlateEvent, so it matches every test
		/// for those types; FrameImageCollection excludes it by name and makes no crop for it.
		/// </summary>
		public LicensePlateNumberNotFoundEvent() { }
	}

	/// <summary>
	/// These are declared above their base class; C# does not care about declaration order.
	/// </summary>
	public class ParkingEnterEvent : ParkingEvent { public ParkingEnterEvent(){ } }
	public class ParkingExitEvent : ParkingEvent { public ParkingExitEvent() { } }

	/// <summary>
	/// Not an analytics event: it is a standalone record with separate Enter and Exit sides, each
	/// holding a timestamp, a trace ID and a channel. ServiceBusMessage carries lists of these.
	/// </summary>
	public abstract class ParkingEvent
	{
		public Guid ID { get; set; }
		public Guid? ParkingID { get; set; }
		public string Number { get; set; }
		public string Country { get; set; }
		public ParkingEventProperties Enter { get; set; }
		public ParkingEventProperties Exit { get; set; }

		protected ParkingEvent() { }
	}

	public class ParkingEventProperties
	{
		public DateTime Timestamp { get; set; }
		public Guid? TraceID { get; set; }
		public string Channel { get; set; }

		public ParkingEventProperties() { }
	}

	/// <summary>
	/// FrameImageCollection inflates the crop region of wagon events by a factor of 1.5.
	/// </summary>
	public abstract class WagonEvent : NumberRecognitionEvent
	{
		public WagonNumberType WagonType { get; set; }
		public bool WasEdited { get; set; }

		protected WagonEvent() { }
	}

	public sealed class WagonNumberRecognizedEvent : WagonEvent
	{
		public WagonNumberRecognizedEvent() { }
	}

	public sealed class WagonNumberNotRecognizedEvent : WagonEvent
	{
		public WagonNumberNotRecognizedEvent() { }
	}

	public class EditDbEvent
	{
		/// <summary>
		/// Each instance gets a new Guid unless the ID is assigned. Timestamp stays at
		/// default(DateTime) until set.
		/// </summary>
		public Guid ID { get; set; } = Guid.NewGuid();
		public DateTime Timestamp { get; set; }

		public EditDbEvent() { }
	}

}
