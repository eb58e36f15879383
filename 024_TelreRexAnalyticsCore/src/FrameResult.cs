/*
 * Holds a processed video frame with its analytics output and the images derived from it, built
 * lazily. FrameResult owns a FrameImageCollection. After FillCache registers the events,
 * GetJpegCrop makes each event's JPEG on first call from the full-quality BGR24 picture, or falls
 * back to the scene JPEG when no crop can be made. ChannelBusMessage wraps a FrameResult with
 * parking and alarm data, while ServiceBusMessage carries parking and database edit lists.
 * ParkingTrackingEvent flattens either a plate event or a stored appearance, plus the parking
 * settings, into one record.
 */
using TelreRex.Analytics.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core
{
	public class SceneImage
	{
		RasterImage              Picture { get; }
		/// <summary>
		/// Lazy built with a factory runs in its default thread-safe mode, so the encoder runs once
		/// even when several threads read Jpeg at once.
		/// </summary>
		internal Lazy<byte[]>     JpegPictureLazy { get; }
		internal Lazy<RasterImage> DebugPictureLazy { get; set; }

		/// <summary>
		/// Null when no debug picture factory was set.
		/// </summary>
		public RasterImage DebugPicture => DebugPictureLazy?.Value;
		public byte[] Jpeg => JpegPictureLazy.Value;

		/// <summary>
		/// The JPEG of the picture is encoded on first read of Jpeg.
		/// </summary>
		public SceneImage(RasterImage picture)
		{
			Picture = picture ?? throw new ArgumentNullException(nameof(picture));
			JpegPictureLazy = new Lazy<byte[]>(() => picture.ToJpeg());
		}
	};

	/// <summary>
	/// The Lazy members are assigned internally by other code; each public property returns null
	/// until its factory is set.
	/// </summary>
	public class FrameImageCollection
	{
		// scene
		internal Lazy<SceneImage> SceneLazy { get; set; }

		// event crops
		Dictionary<AnalyticsEvent, Lazy<byte[]>> JpegCrops { get; } = new Dictionary<AnalyticsEvent, Lazy<byte[]>>();

		// bgr24 images
		internal Lazy<RasterImage> OriginalQualityBgr24Lazy { get; set; }

		public SceneImage Scene => SceneLazy?.Value;
		public RasterImage OriginalQualityBgr24 => OriginalQualityBgr24Lazy?.Value;

		/// <summary>
		/// Frees the pixels of the pictures made so far.
		/// </summary>
		public void Dispose()
		{
			// Checking IsValueCreated first keeps Dispose from building a picture just to free it.
			// The scene's main picture and JPEG bytes are not released here.
			if (OriginalQualityBgr24Lazy?.IsValueCreated == true)
				OriginalQualityBgr24Lazy.Value.Dispose();
			if (SceneLazy?.IsValueCreated == true && SceneLazy.Value.DebugPictureLazy?.IsValueCreated == true)
				SceneLazy.Value.DebugPicture.Dispose();
		}

		/// <summary>
		/// Only registers factories; no image work happens until GetJpegCrop runs. Registering an
		/// event again replaces its earlier entry.
		/// </summary>
		internal void FillCache(IReadOnlyList<AnalyticsEvent> events)
		{
			foreach (var ev in events)
				JpegCrops[ev] = new Lazy<byte[]>(() => FillCache(ev));
		}

		/// <summary>
		/// Checks run in this order: a non-frame event gives null, a not-found plate gives null,
		/// then a crop from the original picture is tried, and otherwise the scene JPEG is used.
		/// That last value is null when no scene is set.
		/// </summary>
		private byte[] FillCache(AnalyticsEvent ev)
		{
			if (!(ev is FrameEvent fe))
				return null;

			// don't crop on not found license plate
			if (ev is LicensePlateNumberNotFoundEvent)
				return null;
					
			var crop = Crop(fe, OriginalQualityBgr24);
			if (crop != null)
				return crop;


			return Scene?.Jpeg;
		}

		/// <summary>
		/// Returns null for events that FillCache never registered; otherwise the first read
		/// computes the bytes and later reads reuse them.
		/// </summary>
		public byte[] GetJpegCrop(AnalyticsEvent ev)
		{
			if (JpegCrops.TryGetValue(ev, out var crop))
				return crop.Value;

			return null;
		}

		/// <summary>
		/// Returns null when there is no original picture, which lets the caller fall back to the
		/// scene JPEG.
		/// </summary>
		private static byte[] Crop(FrameEvent fe, RasterImage originalBgr)
		{
			if (originalBgr == null)
				return null;

			var crop = fe.Region;
			byte[] jpeg = null;

			// When the square branch produces bytes, the inflated region computed below is not
			// used.
			if (IsSquareCroppedEvent(fe, out var squareFactor))
				jpeg = ImageHelper.SquareCropToJpeg(originalBgr, crop, squareFactor);

			if (GetCustomFactor(fe, out var customFactor))
				crop = ImageHelper.Inflate(crop, customFactor);

			return jpeg ?? ImageHelper.ToJpeg(originalBgr, crop);
		}

		/// <summary>
		/// For example, a plate region is inflated by 2 and a wagon region by 1.5; any other event
		/// keeps its region with factor 1.
		/// </summary>
		private static bool GetCustomFactor(FrameEvent ev, out float factor)
		{
			if (ev is LicensePlateEvent && !(ev is LicensePlateNumberNotFoundEvent))
			{
				factor = 2f;
				return true;
			}

			if (ev is WagonEvent)
			{
				factor = 1.5f;
				return true;
			}

			factor = 1f;
			return false;
		}

		/// <summary>
		/// Smoking and face events use factor 3, and human or object detections use 2; the first
		/// matching test wins.
		/// </summary>
		private static bool IsSquareCroppedEvent(FrameEvent ev, out float factor)
		{
			if (ev is SmokingDetectedEvent)
			{
				factor = 3;
				return true;
			}
			if (ev is FaceDetectedEvent)
			{
				factor = 3;
				return true;
			}

			if (ev is HumanDetectedEvent || ev is ObjectDetectedEvent)
			{
				factor = 2f;
				return true;
			}

			factor = 1f;
			return false;
		}
	};

	public class ServiceBusMessage : IBusMessage
	{
		public DateTime Timestamp { get; }
		/// <summary>
		/// Always true for this message type.
		/// </summary>
		public bool IsProcessed { get; } = true;

		/// <summary>
		/// Both lists start empty and are replaced internally.
		/// </summary>
		public IReadOnlyList<ParkingEvent> EditParkingEvents { get; internal set; } = Array.Empty<ParkingEvent>();
		public IReadOnlyList<EditDbEvent> EditDbEventEvents { get; internal set; } = Array.Empty<EditDbEvent>();

		public ServiceBusMessage(DateTime timestamp)
		{
			Timestamp = timestamp;
		}
	}
	public class ParkingInfo
	{
		public IReadOnlyList<ParkingTrackingEvent> TrackingEvents { get; }
		public IReadOnlyList<ParkingEvent> ParkingEvents { get; }
		/// <summary>
		/// Throws on either null list, so both properties are never null.
		/// </summary>
		public ParkingInfo(IReadOnlyList<ParkingTrackingEvent> trackingEvents, IReadOnlyList<ParkingEvent> parkingEvents)
		{
			TrackingEvents = trackingEvents ?? throw new ArgumentNullException("trackingEvents");
			ParkingEvents = parkingEvents ?? throw new ArgumentNullException("parkingEvents");
		}
	}
	public class ParkingTrackingEvent
	{

		public Guid TraceID { get;}

		public Guid? ParkingID { get; }

		public MovingDirection Enter { get; }

		public MovingDirection Exit { get; }

		public string Number { get; }

		public string Country { get; }

		public MovingDirection Direction { get; }

		public DateTime Time { get; }

		public bool IsRecognized { get; }
	
		/// <summary>
		/// IsRecognized is true only for LicensePlateRecognizedEvent. Enter and Exit fall back to
		/// default(MovingDirection) when the settings leave that side unset.
		/// </summary>
		public ParkingTrackingEvent(LicensePlateEvent ev, ParkingSettings settings)
		{
			TraceID      = ev.NumberID;
			Time         = ev.EventTime;
			Number       = ev.Number;
			Country      = ev.Country;
			Direction    = ev.Direction;
			IsRecognized = ev is LicensePlateRecognizedEvent;
			
			ParkingID = settings.ParkingID;
			Enter     = settings.Enter?.Direction ?? default(MovingDirection);
			Exit      = settings.Exit?.Direction  ?? default(MovingDirection);
		}

		/// <summary>
		/// Same mapping for a stored appearance: the trace ID comes from ID, the time from
		/// StartTime, and recognition from Status.
		/// </summary>
		public ParkingTrackingEvent(LicensePlateAppearance ev, ParkingSettings settings)
		{
			TraceID      = ev.ID;
			Time         = ev.StartTime;
			Number       = ev.Number;
			Country      = ev.Country;
			Direction    = ev.Direction;
			IsRecognized = ev.Status == NumberRecognitionState.Recognized;

			ParkingID = settings.ParkingID;
			Enter     = settings.Enter?.Direction ?? default(MovingDirection);
			Exit      = settings.Exit?.Direction  ?? default(MovingDirection);
		}
	}
	public class ChannelBusMessage : IBusMessage
	{
		public DateTime Timestamp => FrameResult.Timestamp;
		/// <summary>
		/// True only when the frame has at least one event, which is not the same as
		/// FrameResult.WasProcessed.
		/// </summary>
		public bool IsProcessed => FrameResult.Events.Count > 0;

		// video frame and analytics results
		public virtual FrameResult FrameResult { get; }

		/// <summary>
		/// Parking and AlarmEvents stay null until set internally.
		/// </summary>
		public ParkingInfo Parking { get; internal set; }

		// alarms
		public IReadOnlyList<InfoEventBase> AlarmEvents { get; internal set; }

		public ChannelBusMessage(FrameResult frameResult)
		{
			FrameResult = frameResult ?? throw new ArgumentNullException("frameResult");
		}

		/// <summary>
		/// A holder of the message takes and gives back its share of the frame; the frame of a
		/// plain message is left to the collector.
		/// </summary>
		public virtual void AddRef() { }

		/// <summary>
		/// Does nothing in the base class; see AddRef.
		/// </summary>
		public virtual void Release() { }
	}
	public class FrameResult : IFrameResult
	{
		public int ChannelID { get; internal set; }

		public VideoFrame VideoFrame { get; }

		/// <summary>
		/// A frame counts as a test frame when it carries an overlay.
		/// </summary>
		public bool IsTest => VideoFrame.Overlay != null;
		public DateTime Timestamp { get; }
		public bool WasProcessed { get; }

		public IReadOnlyList<AnalyticsObject> Objects { get; }
		public IReadOnlyList<AnalyticsEvent>  Events { get; }
		/// <summary>
		/// Starts empty and is replaced internally.
		/// </summary>
		public IReadOnlyList<AnalyzeFrame> AnalyzeFrames { get; internal set; } = Array.Empty<AnalyzeFrame>();

		public FrameImageCollection Images { get; } = new FrameImageCollection();

		public FrameResult(VideoFrame frame, bool wasProcessed, IReadOnlyList<AnalyticsObject> objects, IReadOnlyList<AnalyticsEvent> events)
		{
			VideoFrame = frame ?? throw new ArgumentNullException("frame");
			Objects = objects ?? throw new ArgumentNullException("objects");
			Events = events ?? throw new ArgumentNullException("events");

			WasProcessed = wasProcessed;
			// Taken from the frame once, at construction.
			Timestamp = VideoFrame.Timestamp;
		}

		/// <summary>
		/// Returns the first object whose ID equals the event's ObjectID, or null when none
		/// matches.
		/// </summary>
		public AnalyticsObject FindRelatedObject(ObjectRelatedEvent ev)
		{
			return Objects.FirstOrDefault(x => x.ID == ev.ObjectID);
		}

		/// <summary>
		/// Frees what the result holds; a plain result leaves its frame to the collector.
		/// </summary>
		public virtual void Dispose() { }
	}

	public class LicensePlateAppearance
	{
		public Guid                     ID { get; set; }
		public ChannelMarker         Channel { get; set; }
		public DateTime              StartTime { get; set; }
		public DateTime              EndTime { get; set; }
		public PhotoWithData         SceneFrame { get; set; }
		public List<PhotoWithData> NumberFrames { get; set; }

		public string                Number  { get; set; }
		public string                Country { get; set; }
		public int                   Confidence { get; set; }
		public MovingDirection       Direction { get; set; }
		public NumberRecognitionState Status { get; set; }

		public bool		WasEdited { get; set; }
		public Guid?	CarID { get; set; }

		public ParkingProperties Parking { get; set; }
	}
	public class ParkingProperties
	{
		public Guid ID { get; set; }
		public int? EnterID { get; set; }
		public int? ExitID { get; set; }
	}
}
