/*
 * Converts events from the analytics SDK into the matching client SDK events. Two abstract generic
 * bases implement IEventConverter: EventConverter handles AnalyticsEvent sources and
 * ServiceEventConverter handles ServiceEvent sources, and each returns null from the overload for
 * the other kind. Every concrete converter derives from EventConverter, reports the source
 * EventType it handles and a FilterType, and builds the target event from the source and
 * originalSource markers. Most converters copy nothing else, while a few also carry payload: area
 * and zone IDs shifted by one, speeds wrapped as meters per second, person data, and face data
 * mapped through RecognitionHelper.
 */
using Marker = TelreRex.Client.SDK.Marker;
using TelreRex.Analytics.SDK;

#pragma warning disable CA1861

namespace TelreRex.AnalyticsServer;

/// <summary>
/// Base for converters whose input is an AnalyticsEvent; subclasses supply only the typed Convert
/// plus EventType and FilterType, and this class adapts them to the untyped IEventConverter
/// overloads.
/// </summary>
abstract class EventConverter<TSourceEvent,TTargetEvent> : IEventConverter
            where TSourceEvent : AnalyticsEvent
            where TTargetEvent : Client.SDK.AnalyticsEvent
{
    /// <summary>
    /// Source event type a subclass handles; each concrete converter below returns a single
    /// constant here.
    /// </summary>
    public abstract Analytics.SDK.EventType EventType { get; }

    /// <summary>
    /// Filter category of the converter; in this file only the face identification converters
    /// return Object, and all the others return Both.
    /// </summary>
    public abstract EventFilterType FilterType { get; }

    /// <summary>
    /// Typed conversion that subclasses implement; it receives the event already cast to
    /// TSourceEvent by the interface overload below.
    /// </summary>
    public abstract TTargetEvent Convert(Marker source, Marker originalSource, TSourceEvent ev);

    /// <summary>
    /// Explicit interface implementation that narrows the untyped event with a cast, so an event of
    /// any other runtime type throws InvalidCastException instead of reaching the subclass.
    /// </summary>
    Client.SDK.AnalyticsEvent IEventConverter.Convert(Marker source, Marker originalSource, AnalyticsEvent ev) =>
        Convert(source, originalSource, (TSourceEvent)ev);

    /// <summary>
    /// ServiceEvent overload required by IEventConverter; converters of AnalyticsEvent sources do
    /// not handle service events, so callers get null here.
    /// </summary>
    public Client.SDK.AnalyticsEvent? Convert(Marker source,Marker originalSource, Analytics.SDK.ServiceEvent ev)
    {
        return null;
    }
}

/// <summary>
/// Mirror of EventConverter for ServiceEvent sources: the ServiceEvent overload is routed to the
/// typed Convert, and the AnalyticsEvent overload yields null.
/// </summary>
abstract class ServiceEventConverter<TSourceEvent, TTargetEvent> : IEventConverter
    where TSourceEvent : Analytics.SDK.ServiceEvent
    where TTargetEvent : Client.SDK.AnalyticsEvent
{
    /// <summary>
    /// Source event type the subclass handles.
    /// </summary>
    public abstract Analytics.SDK.EventType EventType { get; }

    /// <summary>
    /// Filter category of the converter, supplied by the subclass.
    /// </summary>
    public abstract EventFilterType FilterType { get; }

    /// <summary>
    /// Typed conversion that subclasses implement for their specific ServiceEvent type.
    /// </summary>
    public abstract TTargetEvent Convert(Marker source, Marker originalSource, TSourceEvent ev);

    /// <summary>
    /// Casts the incoming ServiceEvent to TSourceEvent before delegating; a mismatched runtime type
    /// throws InvalidCastException here.
    /// </summary>
    Client.SDK.AnalyticsEvent IEventConverter.Convert(Marker source, Marker originalSource, Analytics.SDK.ServiceEvent ev) =>
        Convert(source, originalSource, (TSourceEvent)ev);

    /// <summary>
    /// AnalyticsEvent overload required by the interface; service event converters do not accept
    /// plain analytics events and return null.
    /// </summary>
    public Client.SDK.AnalyticsEvent? Convert(Marker source, Marker originalSource, AnalyticsEvent ev)
    {
        return null;
    }
}

/// <summary>
/// Converts face detections, the only converter here that maps structured face data, and it applies
/// to both filter categories.
/// </summary>
class FaceDetectedEventConverter : EventConverter<FaceDetectedEvent,Client.SDK.FaceDetectedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.FaceDetected;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.FaceDetectedEvent Convert(Marker source,Marker originalSource, FaceDetectedEvent ev)
    {
        // The result is built first and its properties are assigned one at a time afterwards, so
        // each helper mapping runs in order after construction.
        var res = new Client.SDK.FaceDetectedEvent(source,originalSource);
        res.Confidence = ev.Confidence;
        // Recognition, estimation and attribute data are each translated to client types by
        // RecognitionHelper rather than assigned directly, because the source and target types
        // differ.
        res.Recognition= RecognitionHelper.GetFaceRecognitionData(ev.Recognition);
        res.Estimation = RecognitionHelper.GetFaceEstimationData(ev.Estimation);
        res.Attributes = RecognitionHelper.GetFaceAttributesData(ev.Attributes);

        return res;
    }
}

/// <summary>
/// Converts an identified face into a client event that carries the matched person and groups; the
/// Object filter type sets it apart from the general converters.
/// </summary>
class FaceIdentifiedEventConverter : EventConverter<FaceIdentifiedEvent, Client.SDK.FaceIdentifiedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.FaceIdentified;

    public override EventFilterType FilterType => EventFilterType.Object;

    public override Client.SDK.FaceIdentifiedEvent Convert(Marker source, Marker originalSource, FaceIdentifiedEvent ev)
    {
        // PersonID and Groups are assigned as they are, with no translation between the two SDKs.
        return new Client.SDK.FaceIdentifiedEvent(source,originalSource)
        {
            PersonID = ev.PersonID,
            Groups = ev.Groups
        };
    }
}
/// <summary>
/// Converts a face that matched no person; it shares the Object filter type with the identified
/// case but carries no person data, only the markers.
/// </summary>
class FaceNotIdentifiedEventConverter : EventConverter<FaceNotIdentifiedEvent, Client.SDK.FaceNotIdentifiedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.FaceNotIdentified;

    public override EventFilterType FilterType => EventFilterType.Object;

    public override Client.SDK.FaceNotIdentifiedEvent Convert(Marker source, Marker originalSource, FaceNotIdentifiedEvent ev)
    {
        return new Client.SDK.FaceNotIdentifiedEvent(source, originalSource);
    }
}

/// <summary>
/// Maps fake face detections; the target event holds only the source and originalSource markers.
/// </summary>
class FakeFaceEventConverter : EventConverter<FakeFaceDetectedEvent, Client.SDK.FakeFaceDetectedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.FakeFaceDetected;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.FakeFaceDetectedEvent Convert(Marker source, Marker originalSource, FakeFaceDetectedEvent ev)
    {
        return new Client.SDK.FakeFaceDetectedEvent(source,originalSource);
    }
}

/// <summary>
/// Converts an intrusion entry and carries the area number across with an offset.
/// </summary>
class IntrusionEnteredEventConverter : EventConverter<IntrusionEnteredEvent, Client.SDK.IntrusionEnteredEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.IntrusionEntered;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.IntrusionEnteredEvent Convert(Marker source, Marker originalSource, IntrusionEnteredEvent ev)
    {
        // The area ID is raised by one on the way to the client, so a source AreaID of 0 becomes 1
        // and 3 becomes 4.
        return  new Client.SDK.IntrusionEnteredEvent(source,originalSource)
        {
            AreaID = ev.AreaID + 1
        };
    }
}

/// <summary>
/// Converts an intrusion exit and applies the same area offset as the entry converter, keeping
/// entry and exit events for one area in agreement.
/// </summary>
class IntrusionExitedEventConverter : EventConverter<IntrusionExitedEvent, Client.SDK.IntrusionExitedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.IntrusionExited;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.IntrusionExitedEvent Convert(Marker source, Marker originalSource, IntrusionExitedEvent ev)
    {
        // Same +1 shift as IntrusionEntered: source AreaID 2 is reported to the client as 3.
        return new Client.SDK.IntrusionExitedEvent(source, originalSource)
        {
            AreaID = ev.AreaID + 1
        };
    }
}

/// <summary>
/// Converts an inward line crossing; no line identifier or other payload is copied from the source
/// event.
/// </summary>
class LineCrossedInEventConverter : EventConverter<LineCrossedInEvent, Client.SDK.LineCrossedInEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.LineCrossedIn;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.LineCrossedInEvent Convert(Marker source, Marker originalSource, LineCrossedInEvent ev)
    {
        return new Client.SDK.LineCrossedInEvent(source,originalSource);
    }
}
/// <summary>
/// Converts an outward line crossing; like the inward converter, it passes along only the markers.
/// </summary>
class LineCrossedOutEventConverter : EventConverter<LineCrossedOutEvent, Client.SDK.LineCrossedOutEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.LineCrossedOut;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.LineCrossedOutEvent Convert(Marker source, Marker originalSource, LineCrossedOutEvent ev)
    {
        return new Client.SDK.LineCrossedOutEvent(source,originalSource);
    }
}

/// <summary>
/// Maps fire detection to its client event with no payload beyond the two markers.
/// </summary>
class FireDetectedEventConverter : EventConverter<FireDetectedEvent, Client.SDK.FireDetectedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.FireDetected;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.FireDetectedEvent Convert(Marker source, Marker originalSource, FireDetectedEvent ev)
    {
        return new Client.SDK.FireDetectedEvent(source,originalSource);
    }
}

/// <summary>
/// Maps smoke detection, carrying only the source and originalSource markers.
/// </summary>
class  SmokeDetectedEventConverter : EventConverter<SmokeDetectedEvent, Client.SDK.SmokeDetectedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.SmokeDetected;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.SmokeDetectedEvent Convert(Marker source, Marker originalSource, SmokeDetectedEvent ev)
    {
        return new Client.SDK.SmokeDetectedEvent(source,originalSource);
    }
}

/// <summary>
/// Converts an inbound count event; no count value is read from the source, only the markers are
/// passed on.
/// </summary>
class  CounterInEventConverter : EventConverter<CounterInEvent, Client.SDK.CounterInEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.CounterIn;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.CounterInEvent Convert(Marker source, Marker originalSource, CounterInEvent ev)
    {
        return new Client.SDK.CounterInEvent(source, originalSource);
    }
}
/// <summary>
/// Converts an outbound count event in the same marker-only way as the inbound one.
/// </summary>
class  CounterOutEventConverter : EventConverter<CounterOutEvent, Client.SDK.CounterOutEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.CounterOut;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.CounterOutEvent Convert(Marker source, Marker originalSource, CounterOutEvent ev)
    {
        return new Client.SDK.CounterOutEvent(source, originalSource);
    }
}

/// <summary>
/// Maps an object-left event, copying nothing from the source event except through the markers.
/// </summary>
class ObjectLeftEventConverter : EventConverter<ObjectLeftEvent, Client.SDK.ObjectLeftEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.ObjectLeft;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.ObjectLeftEvent Convert(Marker source, Marker originalSource, ObjectLeftEvent ev)
    {
        return new Client.SDK.ObjectLeftEvent(source,originalSource);
    }
}
/// <summary>
/// Maps an object-removed event with markers only.
/// </summary>
class ObjectRemovedEventConverter : EventConverter<ObjectRemovedEvent, Client.SDK.ObjectRemovedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.ObjectRemoved;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.ObjectRemovedEvent Convert(Marker source, Marker originalSource, ObjectRemovedEvent ev)
    {
        return new Client.SDK.ObjectRemovedEvent(source,originalSource);
    }
}
/// <summary>
/// Maps motion detection, passing only the source and originalSource markers.
/// </summary>
class MotionDetectedEventConverter : EventConverter<MotionDetectedEvent, Client.SDK.MotionDetectedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.MotionDetected;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.MotionDetectedEvent Convert(Marker source, Marker originalSource, MotionDetectedEvent ev)
    {
        return new Client.SDK.MotionDetectedEvent(source,originalSource);
    }
}

/// <summary>
/// Maps the realtime heat map event; the source EventType is HeatmapRealtime and the target class
/// is RealtimeHeatmapEvent, and no heat map data is carried across.
/// </summary>
class RealtimeHeatMapEventConverter : EventConverter<RealtimeHeatMapEvent, Client.SDK.RealtimeHeatmapEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.HeatmapRealtime;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.RealtimeHeatmapEvent Convert(Marker source, Marker originalSource, RealtimeHeatMapEvent ev)
    {
        return new Client.SDK.RealtimeHeatmapEvent(source,originalSource);
    }
}

/// <summary>
/// Maps loud sound detection onto the client LoudSoundEvent, whose name differs from the source
/// type; only the markers are set.
/// </summary>
class LoudSoundDetectedEventConverter : EventConverter<LoudSoundDetectedEvent, Client.SDK.LoudSoundEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.LoudSoundDetected;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.LoudSoundEvent Convert(Marker source, Marker originalSource, LoudSoundDetectedEvent ev)
    {
        return new Client.SDK.LoudSoundEvent(source,originalSource);
    }
}

/// <summary>
/// Converts an active zone into the client ActiveAreaEvent, renaming the zone ID to an area ID
/// along the way.
/// </summary>
class ZoneActiveEventConverter : EventConverter<ZoneActiveEvent, Client.SDK.ActiveAreaEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.ZoneActive;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.ActiveAreaEvent Convert(Marker source, Marker originalSource, ZoneActiveEvent ev)
    {
        // ZoneID is written into AreaID with the same +1 shift as the intrusion converters, so
        // zone 0 arrives as area 1.
        return new Client.SDK.ActiveAreaEvent(source, originalSource)
        {
            AreaID = ev.ZoneID + 1
        };
    }
}

/// <summary>
/// Converts an inactive zone into InactiveAreaEvent, the counterpart of the active zone converter.
/// </summary>
class ZoneInactiveEventConverter : EventConverter<ZoneInactiveEvent, Client.SDK.InactiveAreaEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.ZoneInactive;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.InactiveAreaEvent Convert(Marker source, Marker originalSource, ZoneInactiveEvent ev)
    {
        // Same +1 mapping: source ZoneID 5 becomes client AreaID 6.
        return new Client.SDK.InactiveAreaEvent(source,originalSource)
        {
            AreaID = ev.ZoneID + 1
        };
    }
}

/// <summary>
/// Maps device activation, setting only the markers on the client event.
/// </summary>
class DeviceActivatedEventConverter : EventConverter<DeviceActivatedEvent, Client.SDK.DeviceActivatedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.DeviceActivated;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.DeviceActivatedEvent Convert(Marker source, Marker originalSource, DeviceActivatedEvent ev)
    {
        return new Client.SDK.DeviceActivatedEvent(source,originalSource);
    }
}

/// <summary>
/// Maps device inactivation, setting only the markers on the client event.
/// </summary>
class DeviceInactivatedEventConverter : EventConverter<DeviceInactivatedEvent, Client.SDK.DeviceInactivatedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.DeviceInactivated;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.DeviceInactivatedEvent Convert(Marker source, Marker originalSource, DeviceInactivatedEvent ev)
    {
        return new Client.SDK.DeviceInactivatedEvent(source,originalSource);
    }
}

/// <summary>
/// Maps a defocus event with markers only.
/// </summary>
class DefocusedEventConverter : EventConverter<DefocusedEvent, Client.SDK.DefocusedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.Defocused;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.DefocusedEvent Convert(Marker source, Marker originalSource, DefocusedEvent ev)
    {
        return new Client.SDK.DefocusedEvent(source,originalSource);
    }
}

/// <summary>
/// Maps a flash event with markers only.
/// </summary>
class FlashedEventConverter : EventConverter<FlashedEvent, Client.SDK.FlashedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.Flashed;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.FlashedEvent Convert(Marker source, Marker originalSource, FlashedEvent ev)
    {
        return new Client.SDK.FlashedEvent(source,originalSource);
    }
}

/// <summary>
/// Maps a darkening event with markers only.
/// </summary>
class DarkenedEventConverter : EventConverter<DarkenedEvent, Client.SDK.DarkenedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.Darkened;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.DarkenedEvent Convert(Marker source, Marker originalSource, DarkenedEvent ev)
    {
        return new Client.SDK.DarkenedEvent(source,originalSource);
    }
}

/// <summary>
/// Maps a scene change event with markers only.
/// </summary>
class SceneChangedEventConverter : EventConverter<SceneChangedEvent, Client.SDK.SceneChangedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.SceneChanged;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.SceneChangedEvent Convert(Marker source, Marker originalSource, SceneChangedEvent ev)
    {
        return new Client.SDK.SceneChangedEvent(source,originalSource);
    }
}

/// <summary>
/// Maps lights-on to its client event; no payload is read from the source.
/// </summary>
class LightsOnEventConverter : EventConverter<LightsOnEvent, Client.SDK.LightsOnEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.LightsOn;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.LightsOnEvent Convert(Marker source, Marker originalSource, LightsOnEvent ev)
    {
        return new Client.SDK.LightsOnEvent(source,originalSource);
    }
}

/// <summary>
/// Maps lights-off to its client event; no payload is read from the source.
/// </summary>
class LightsOffEventConverter : EventConverter<LightsOffEvent, Client.SDK.LightsOffEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.LightsOff;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.LightsOffEvent Convert(Marker source, Marker originalSource, LightsOffEvent ev)
    {
        return new Client.SDK.LightsOffEvent(source,originalSource);
    }
}

/// <summary>
/// Maps loss of video with markers only.
/// </summary>
class LossOfVideoEventConverter : EventConverter<LossOfVideoEvent, Client.SDK.LossOfVideoEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.LossOfVideo;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.LossOfVideoEvent Convert(Marker source, Marker originalSource, LossOfVideoEvent ev)
    {
        return new Client.SDK.LossOfVideoEvent(source,originalSource);
    }
}

/// <summary>
/// Converts a low speed event into LowSpeedDetectedEvent and carries the measured speed across.
/// </summary>
class LowSpeedEventConverter : EventConverter<LowSpeedEvent, Client.SDK.LowSpeedDetectedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.LowSpeed;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.LowSpeedDetectedEvent Convert(Marker source, Marker originalSource, LowSpeedEvent ev)
    {
        // The raw source Speed is taken as meters per second, so a source value of 2.5 becomes a
        // Speed built by FromMetersPerSecond(2.5).
        return new Client.SDK.LowSpeedDetectedEvent(source,originalSource)
        {
            Speed = Client.SDK.Speed.FromMetersPerSecond(ev.Speed)
        };
    }
}

/// <summary>
/// Converts a high speed event into HighSpeedDetectedEvent, using the same speed wrapping as the
/// low speed converter.
/// </summary>
class HighSpeedEventConverter : EventConverter<HighSpeedEvent, Client.SDK.HighSpeedDetectedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.HighSpeed;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.HighSpeedDetectedEvent Convert(Marker source, Marker originalSource, HighSpeedEvent ev)
    {
        // Wraps the source speed as meters per second; for example, a value of 30 produces
        // FromMetersPerSecond(30).
        return new Client.SDK.HighSpeedDetectedEvent(source,originalSource)
        {
            Speed = Client.SDK.Speed.FromMetersPerSecond(ev.Speed)
        };
    }
}

/// <summary>
/// Maps wrong-direction events to WrongDirectionDetectedEvent; no direction data is copied.
/// </summary>
class WrongDirectionEventConverter : EventConverter<WrongDirectionEvent, Client.SDK.WrongDirectionDetectedEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.WrongDirection;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.WrongDirectionDetectedEvent Convert(Marker source, Marker originalSource, WrongDirectionEvent ev)
    {
        return new Client.SDK.WrongDirectionDetectedEvent(source,originalSource);
    }
}

/// <summary>
/// Maps a missing face mask event, handled as the NoFaceMaskDetected source type, to its client
/// event with markers only.
/// </summary>
class NoFaceMaskEventConverter : EventConverter<NoFaceMaskEvent, Client.SDK.NoFaceMaskEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.NoFaceMaskDetected;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.NoFaceMaskEvent Convert(Marker source, Marker originalSource, NoFaceMaskEvent ev)
    {
        return new Client.SDK.NoFaceMaskEvent(source,originalSource);
    }
}

/// <summary>
/// Maps a missing hardhat event; the source EventType member is itself named NoHardhatEvent.
/// </summary>
class NoHardhatEventConverter : EventConverter<NoHardhatEvent, Client.SDK.NoHardhatEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.NoHardhatEvent;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.NoHardhatEvent Convert(Marker source, Marker originalSource, NoHardhatEvent ev)
    {
        return new Client.SDK.NoHardhatEvent(source,originalSource);
    }
}

/// <summary>
/// Maps a missing top coveralls event with markers only.
/// </summary>
class NoTopCoverallsEventConverter : EventConverter<NoTopCoverallsEvent, Client.SDK.NoTopCoverallsEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.NoTopCoverallsEvent;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.NoTopCoverallsEvent Convert(Marker source, Marker originalSource, NoTopCoverallsEvent ev)
    {
        return new Client.SDK.NoTopCoverallsEvent(source, originalSource);
    }
}

/// <summary>
/// Maps a missing bottom coveralls event with markers only, the last of the marker-only converters.
/// </summary>
class NoBottomCoverallsEventConverter : EventConverter<NoBottomCoverallsEvent, Client.SDK.NoBottomCoverallsEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.NoBottomCoverallsEvent;

    public override EventFilterType FilterType => EventFilterType.Both;

    public override Client.SDK.NoBottomCoverallsEvent Convert(Marker source, Marker originalSource, NoBottomCoverallsEvent ev)
    {
        return new Client.SDK.NoBottomCoverallsEvent(source, originalSource);
    }
}
