/*
 * Maps detection events raised by the analytics SDK onto the matching event types of the client
 * SDK, with one small converter class per event kind. Every converter derives from EventConverter,
 * with the analytics event as the first type argument and the client event as the second, and
 * overrides the same three members. Convert builds the client event from the two markers it is
 * handed plus whatever payload that kind carries, renaming fields, unwrapping nullable values or
 * passing them through helper converters on the way. EventType names the analytics event type
 * value the converter is declared for, and FilterType is set to Both in every class. The classes
 * declare no fields of their own, so each Convert call works only from its arguments and the
 * static helper converters.
 */
using TelreRex.Client.SDK;
using TelreRex.Analytics.SDK;

namespace TelreRex.AnalyticsServer
{
    /// <summary>
    /// The unqualified type arguments resolve through the two using directives: FaceHiddenEvent is
    /// the source and FaceHiddenDetectedEvent the result, so here the client type's name differs
    /// from the analytics one.
    /// </summary>
    class FaceHiddenEventConverter : EventConverter<FaceHiddenEvent, FaceHiddenDetectedEvent>
    {        
        /// <summary>
        /// Only the two markers carry over and nothing is read from ev, so the client event holds
        /// no payload beyond its source and original source.
        /// </summary>
        public override FaceHiddenDetectedEvent Convert(Marker source, Marker originalSource, FaceHiddenEvent ev)
        {
            return new FaceHiddenDetectedEvent(source, originalSource);
        }
        /// <summary>
        /// A getter-only auto-property with an initializer fixes the value for the life of the
        /// instance, so a converter's declared event type and filter cannot change after
        /// construction.
        /// </summary>
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.FaceHidden;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    /// <summary>
    /// Both SDKs declare a HumanInDangerEvent, so the type arguments and the Convert signature must
    /// stay namespace-qualified; without the prefix the name would be ambiguous under the two using
    /// directives and would not compile.
    /// </summary>
    class HumanInDangerEventConverter : EventConverter<Analytics.SDK.HumanInDangerEvent, Client.SDK.HumanInDangerEvent>
    {        
        public override Client.SDK.HumanInDangerEvent Convert(Marker source, Marker originalSource, Analytics.SDK.HumanInDangerEvent ev)
        {
            return new Client.SDK.HumanInDangerEvent(source, originalSource);
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.HumanInDangerDetected;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    class MinObjectViolatedEventConverter : EventConverter<Analytics.SDK.MinObjectViolatedEvent, Client.SDK.MinObjectViolatedEvent>
    {        
        /// <summary>
        /// ObjectCount is renamed to Count and ObjectWeight is copied as is, while Shape goes
        /// through TypeConverters. For Color, the null-conditional call yields null when no color
        /// is set and the nullable cast keeps that null. An ARGB int with the high alpha bit set,
        /// such as -65536 for opaque red 0xFFFF0000, reads as 4294901760 once cast to uint in an
        /// unchecked context.
        /// </summary>
        public override Client.SDK.MinObjectViolatedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.MinObjectViolatedEvent ev)
        {
            return new Client.SDK.MinObjectViolatedEvent(source, originalSource)
            {
                Count = ev.ObjectCount,
                Color = (uint?)ev.Color?.ToArgb(),
                Shape = TypeConverters.Convert(ev.Shape),
                ObjectWeight = ev.ObjectWeight
            };            
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.MinObjectViolated;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    class MaxObjectViolatedEventConverter : EventConverter<Analytics.SDK.MaxObjectViolatedEvent, Client.SDK.MaxObjectViolatedEvent>
    {        
        /// <summary>
        /// Same field mapping as the minimum-count converter above, including the null and unsigned
        /// handling of Color, so a field added to one usually belongs in the other.
        /// </summary>
        public override Client.SDK.MaxObjectViolatedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.MaxObjectViolatedEvent ev)
        {
            return new Client.SDK.MaxObjectViolatedEvent(source, originalSource)
            {
                Count = ev.ObjectCount,
                Color = (uint?)ev.Color?.ToArgb(),
                Shape = TypeConverters.Convert(ev.Shape),
                ObjectWeight = ev.ObjectWeight
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.MaxObjectViolated;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    class MaxVolumeViolatedEventConverter : EventConverter<Analytics.SDK.MaxVolumeViolatedEvent, Client.SDK.MaxVolumeViolatedEvent>
    {        
        /// <summary>
        /// Value is passed through unchanged, and Description is derived from that same raw value
        /// by UnitValuesConverter.ConvertToCm3. The client event therefore carries both the number
        /// and its formatted form.
        /// </summary>
        public override Client.SDK.MaxVolumeViolatedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.MaxVolumeViolatedEvent ev)
        {
            return new Client.SDK.MaxVolumeViolatedEvent(source, originalSource)
            {
                Value = ev.Value,
                Description = UnitValuesConverter.ConvertToCm3(ev.Value)
            };            
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.MaxVolumeViolated;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    class MinVolumeViolatedEventConverter : EventConverter<Analytics.SDK.MinVolumeViolatedEvent, Client.SDK.MinVolumeViolatedEvent>
    {        
        /// <summary>
        /// Mirrors the maximum-volume converter: the raw Value plus a Description built by the same
        /// cm3 helper.
        /// </summary>
        public override Client.SDK.MinVolumeViolatedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.MinVolumeViolatedEvent ev)
        {
            return new Client.SDK.MinVolumeViolatedEvent(source, originalSource) 
            {
                Value = ev.Value,
                Description = UnitValuesConverter.ConvertToCm3(ev.Value)
            };            
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.MinVolumeViolated;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    class MaxAreaViolatedEventConverter : EventConverter<Analytics.SDK.MaxAreaViolatedEvent, Client.SDK.MaxAreaViolatedEvent>
    {        
        /// <summary>
        /// Area events take the same shape as the volume ones but use ConvertToCm2. Volume
        /// converters use ConvertToCm3 and height converters use ConvertToCm, so keep each measure
        /// paired with its own helper when adding a new kind.
        /// </summary>
        public override Client.SDK.MaxAreaViolatedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.MaxAreaViolatedEvent ev)
        {
            return new Client.SDK.MaxAreaViolatedEvent(source, originalSource) 
            {
                Value = ev.Value,
                Description = UnitValuesConverter.ConvertToCm2(ev.Value)
            };            
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.MaxAreaViolated;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    class MinAreaViolatedEventConverter : EventConverter<Analytics.SDK.MinAreaViolatedEvent, Client.SDK.MinAreaViolatedEvent>
    {        
        /// <summary>
        /// Same mapping as the maximum-area converter, with the description built by ConvertToCm2.
        /// </summary>
        public override Client.SDK.MinAreaViolatedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.MinAreaViolatedEvent ev)
        {
            return new Client.SDK.MinAreaViolatedEvent(source, originalSource)
            {
                Value = ev.Value,
                Description = UnitValuesConverter.ConvertToCm2(ev.Value)
            };            
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.MinAreaViolated;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    class MaxHeightViolatedEventConverter : EventConverter<Analytics.SDK.MaxHeightViolatedEvent, Client.SDK.MaxHeightViolatedEvent>
    {        
        /// <summary>
        /// Height values get their Description from ConvertToCm, and the raw Value is copied
        /// alongside it.
        /// </summary>
        public override Client.SDK.MaxHeightViolatedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.MaxHeightViolatedEvent ev)
        {
            return new Client.SDK.MaxHeightViolatedEvent(source, originalSource)
            {
                Value = ev.Value,
                Description = UnitValuesConverter.ConvertToCm(ev.Value)
            };            
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.MaxHeightViolated;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    class MinHeightViolatedEventConverter : EventConverter<Analytics.SDK.MinHeightViolatedEvent, Client.SDK.MinHeightViolatedEvent>
    {        
        /// <summary>
        /// Mirrors the maximum-height converter, with the same ConvertToCm description.
        /// </summary>
        public override Client.SDK.MinHeightViolatedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.MinHeightViolatedEvent ev)
        {
            return new Client.SDK.MinHeightViolatedEvent(source, originalSource)
            {
                Value = ev.Value,
                Description = UnitValuesConverter.ConvertToCm(ev.Value)
            };            
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.MinHeightViolated;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    class GestureReactionEventConverter : EventConverter<Analytics.SDK.GestureReactionEvent, Client.SDK.GestureReactionEvent>
    {        
        /// <summary>
        /// Reaction is the only payload, and it is mapped from the analytics gesture type to the
        /// client one by GestureTypesConverter rather than copied directly.
        /// </summary>
        public override Client.SDK.GestureReactionEvent Convert(Marker source, Marker originalSource, Analytics.SDK.GestureReactionEvent ev)
        {
            return new Client.SDK.GestureReactionEvent(source, originalSource)
            {
                Reaction = GestureTypesConverter.Convert(ev.Reaction)
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.GestureReaction;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    class MinClassViolatedEventConverter : EventConverter<Analytics.SDK.MinClassViolatedEvent, Client.SDK.MinClassViolatedEvent>
    {        
        /// <summary>
        /// Value and TrackingTime are copied directly. The analytics ClassType lands in a
        /// differently named client field, ObjectClassType, after passing through
        /// ObjectClassTypesConverter.
        /// </summary>
        public override Client.SDK.MinClassViolatedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.MinClassViolatedEvent ev)
        {
            return new Client.SDK.MinClassViolatedEvent(source, originalSource)
            {
                Value = ev.Value,
                TrackingTime = ev.TrackingTime,
                ObjectClassType = ObjectClassTypesConverter.Convert(ev.ClassType)
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.MinClassViolated;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    class MaxClassViolatedEventConverter : EventConverter<Analytics.SDK.MaxClassViolatedEvent, Client.SDK.MaxClassViolatedEvent>
    {        
        /// <summary>
        /// Same mapping as the minimum-class converter: Value and TrackingTime are copied and
        /// ClassType is converted into ObjectClassType.
        /// </summary>
        public override Client.SDK.MaxClassViolatedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.MaxClassViolatedEvent ev)
        {
            return new Client.SDK.MaxClassViolatedEvent(source, originalSource)
            {
                Value = ev.Value,
                TrackingTime = ev.TrackingTime,
                ObjectClassType = ObjectClassTypesConverter.Convert(ev.ClassType)
            };            
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.MaxClassViolated;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    /// <summary>
    /// Преставление события с типом позы человека из SDK сервера/модуля аналитики 
    /// в тип для SNA клиента/плеера
    /// </summary>
    class PoseDetectedEventConverter : EventConverter<Analytics.SDK.PoseDetectedEvent, Client.SDK.PoseDetectedEvent>
    {        
        /// <summary>
        /// Pose is translated by PoseTypesConverter. PoseConfidence is nullable on the analytics
        /// side; GetValueOrDefault turns a missing value into 0, so the client cannot tell "no
        /// confidence" from "zero confidence". If the value is fractional, the int cast truncates
        /// toward zero, so 87.9 becomes 87.
        /// </summary>
        public override Client.SDK.PoseDetectedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.PoseDetectedEvent ev)
        {
            return new Client.SDK.PoseDetectedEvent(source, originalSource) 
            {
                Pose = PoseTypesConverter.Convert(ev.Pose),
                PoseConfidence = (int)ev.PoseConfidence.GetValueOrDefault(),
            };            
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.PoseDetected;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    /// <summary>
    /// The source is the unqualified HumanLoiteringEvent, resolved through the using directives,
    /// while the target is the client's LoiteringEvent, so the two sides use different names for
    /// this event.
    /// </summary>
    internal class HumanLoiteringEventConverter : EventConverter<HumanLoiteringEvent, Client.SDK.LoiteringEvent>
    {        
        public override Client.SDK.LoiteringEvent Convert(Marker source, Marker originalSource, HumanLoiteringEvent ev)
        {
            // The area number is shifted up by one on the way to the client: an analytics AreaID
            // of 0 arrives as 1, and 2 arrives as 3. LoiteringTime is copied unchanged.
            return new Client.SDK.LoiteringEvent(source, originalSource) 
            {
                AreaID = ev.AreaID + 1,
                LoiteringTime = ev.LoiteringTime
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.HumanLoitering;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    internal class NoGlassesDetectedEventConverter : EventConverter<Analytics.SDK.NoGlassesDetectedEvent, Client.SDK.NoGlassesDetectedEvent>
    {        
        /// <summary>
        /// Each protective-equipment converter in this group follows one pattern:
        /// NoEquipmentConfidence becomes EquipmentConfidence, with a missing value turned into 0
        /// and any fraction dropped by the int cast.
        /// </summary>
        public override Client.SDK.NoGlassesDetectedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.NoGlassesDetectedEvent ev)
        {
            return new Client.SDK.NoGlassesDetectedEvent(source, originalSource) 
            {
                EquipmentConfidence = (int)ev.NoEquipmentConfidence.GetValueOrDefault()
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.NoGlassesDetected;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    internal class NoRespiratorDetectedEventConverter : EventConverter<Analytics.SDK.NoRespiratorDetectedEvent, Client.SDK.NoRespiratorDetectedEvent>
    {        
        /// <summary>
        /// Same equipment-confidence mapping as the glasses converter; only the event types and
        /// EventType value differ.
        /// </summary>
        public override Client.SDK.NoRespiratorDetectedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.NoRespiratorDetectedEvent ev)
        {
            return new Client.SDK.NoRespiratorDetectedEvent(source, originalSource) 
            {
                EquipmentConfidence = (int)ev.NoEquipmentConfidence.GetValueOrDefault()
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.NoRespiratorDetected;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    internal class NoGlovesDetectedEventConverter : EventConverter<Analytics.SDK.NoGlovesDetectedEvent, Client.SDK.NoGlovesDetectedEvent>
    {        
        /// <summary>
        /// Same equipment-confidence mapping; a null NoEquipmentConfidence reaches the client as 0.
        /// </summary>
        public override Client.SDK.NoGlovesDetectedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.NoGlovesDetectedEvent ev)
        {
            return new Client.SDK.NoGlovesDetectedEvent(source, originalSource) 
            {
                EquipmentConfidence = (int)ev.NoEquipmentConfidence.GetValueOrDefault()
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.NoGlovesDetected;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    internal class NoBootsDetectedEventConverter : EventConverter<Analytics.SDK.NoBootsDetectedEvent, Client.SDK.NoBootsDetectedEvent>
    {        
        /// <summary>
        /// Same equipment-confidence mapping as the other equipment converters.
        /// </summary>
        public override Client.SDK.NoBootsDetectedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.NoBootsDetectedEvent ev)
        {
            return new Client.SDK.NoBootsDetectedEvent(source, originalSource) 
            {
                EquipmentConfidence = (int)ev.NoEquipmentConfidence.GetValueOrDefault()
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.NoBootsDetected;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    internal class NoGasMaskDetectedEventConverter : EventConverter<Analytics.SDK.NoGasMaskDetectedEvent, Client.SDK.NoGasMaskDetectedEvent>
    {        
        /// <summary>
        /// Same equipment-confidence mapping; only the event classes and the EventType value are
        /// specific to this kind.
        /// </summary>
        public override Client.SDK.NoGasMaskDetectedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.NoGasMaskDetectedEvent ev)
        {
            return new Client.SDK.NoGasMaskDetectedEvent(source, originalSource) 
            {
                EquipmentConfidence = (int)ev.NoEquipmentConfidence.GetValueOrDefault()
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.NoGasMaskDetected;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    internal class NoBabushkaDetectedEventConverter : EventConverter<Analytics.SDK.NoBabushkaDetectedEvent, Client.SDK.NoBabushkaDetectedEvent>
    {        
        /// <summary>
        /// Same equipment-confidence mapping as the rest of this group.
        /// </summary>
        public override Client.SDK.NoBabushkaDetectedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.NoBabushkaDetectedEvent ev)
        {
            return new Client.SDK.NoBabushkaDetectedEvent(source, originalSource) 
            {
                EquipmentConfidence = (int)ev.NoEquipmentConfidence.GetValueOrDefault()
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.NoBabushkaDetected;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    internal class NoHeadphonesDetectedEventConverter : EventConverter<Analytics.SDK.NoHeadphonesDetectedEvent, Client.SDK.NoHeadphonesDetectedEvent>
    {        
        /// <summary>
        /// Same equipment-confidence mapping, with null turned into 0 and the value cast to int.
        /// </summary>
        public override Client.SDK.NoHeadphonesDetectedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.NoHeadphonesDetectedEvent ev)
        {
            return new Client.SDK.NoHeadphonesDetectedEvent(source, originalSource) 
            {
                EquipmentConfidence = (int)ev.NoEquipmentConfidence.GetValueOrDefault()
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.NoHeadphonesDetected;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    internal class NoHelmetDetectedEventConverter : EventConverter<Analytics.SDK.NoHelmetDetectedEvent, Client.SDK.NoHelmetDetectedEvent>
    {        
        /// <summary>
        /// Same equipment-confidence mapping as the other equipment converters.
        /// </summary>
        public override Client.SDK.NoHelmetDetectedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.NoHelmetDetectedEvent ev)
        {
            return new Client.SDK.NoHelmetDetectedEvent(source, originalSource) 
            {
                EquipmentConfidence = (int)ev.NoEquipmentConfidence.GetValueOrDefault()
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.NoHelmetDetected;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    /// <summary>
    /// The class name omits "Detected" even though both event types and the EventType value include
    /// it, so a search by event type name will not find this class under the matching converter
    /// name.
    /// </summary>
    internal class NoSafetyRopeEventConverter : EventConverter<Analytics.SDK.NoSafetyRopeDetectedEvent, Client.SDK.NoSafetyRopeDetectedEvent>
    {        
        /// <summary>
        /// Same equipment-confidence mapping: NoEquipmentConfidence becomes EquipmentConfidence,
        /// and a missing value becomes 0.
        /// </summary>
        public override Client.SDK.NoSafetyRopeDetectedEvent Convert(Marker source, Marker originalSource, Analytics.SDK.NoSafetyRopeDetectedEvent ev)
        {
            return new Client.SDK.NoSafetyRopeDetectedEvent(source, originalSource) 
            {
                EquipmentConfidence = (int)ev.NoEquipmentConfidence.GetValueOrDefault()
            };
        }
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.NoSafetyRopeDetected;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
    internal class PhoneFoundEventConverter : EventConverter<Analytics.SDK.PhoneFoundEvent, Client.SDK.PhoneFoundEvent>
    {        
        /// <summary>
        /// The phone event carries ItemConfidence rather than an equipment confidence. It keeps the
        /// same field name on both sides and gets the same null-to-zero and int-cast treatment.
        /// </summary>
        public override Client.SDK.PhoneFoundEvent Convert(Marker source, Marker originalSource, Analytics.SDK.PhoneFoundEvent ev)
        {
            return new Client.SDK.PhoneFoundEvent(source, originalSource) 
            {
                ItemConfidence = (int)ev.ItemConfidence.GetValueOrDefault()
            };
        }
        /// <summary>
        /// Unlike the other converters, this one's EventType member name keeps the Event suffix,
        /// PhoneFoundEvent, so it does not follow the pattern of the other enum values used here.
        /// </summary>
        public override Analytics.SDK.EventType EventType { get; } = Analytics.SDK.EventType.PhoneFoundEvent;
        public override EventFilterType FilterType { get; } = EventFilterType.Both;
    }
}
