/*
 * Concrete triggers, each bound to one event type; most only select that type, while a few
 * override the match. The two car triggers apply the base direction check first, then compare the
 * car's group IDs with the configured Groups. The mass and object-amount triggers split one
 * violation event by whether a shape is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core
{
    public class AnyCarsExcludingGroupsTrigger : DirectionTrigger<LicensePlateRecognizedEvent>
    {
        public IReadOnlyList<Guid> Groups { get; set; }

        protected override bool Matches(LicensePlateRecognizedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            if (!base.Matches(ev, objects))
                return false;

            // A null Groups list excludes nothing, so every car that passes the direction check
            // matches.
            if (Groups == null) 
                return true;

            var carGroups = ev.Car?.Groups;
            // A null Car or null group list counts as outside every excluded group, so the event
            // matches.
            if (carGroups == null) 
                return true;

            var groups = carGroups
                .Select(x => x.ID)
                .Intersect(Groups)
                .Any();

            // Matches only when none of the car's group IDs appear in Groups; for example, car
            // groups {A,B} with Groups {B} fails.
            return !groups;
        }
    }
    
    public class KnownCarsExcludingGroupsTrigger : DirectionTrigger<LicensePlateRecognizedEvent>
    {
        public IReadOnlyList<Guid> Groups { get; set; }

        protected override bool Matches(LicensePlateRecognizedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            if (!base.Matches(ev, objects))
                return false;

            if (Groups == null) 
                return true;

            var carGroups = ev.Car?.Groups;
            // Unlike the any-cars variant, a missing car or an empty group list fails here, so
            // only cars with at least one group can match.
            if (carGroups == null || carGroups.Count == 0) 
                return false;

            var groups = carGroups
                .Select(x => x.ID)
                .Intersect(Groups)
                .Any();

            return !groups;
        }
    }

    public class HardhatControlTrigger : AnalyticsEventTrigger<NoHardhatEvent>
    {
    }
    
    public class NoHardhatDetectedTrigger : AnalyticsEventTrigger<NoHardhatEvent>
    {
    }

    public class MaxTotalMassTrigger : AnalyticsEventTrigger<MaxObjectViolatedEvent>
    {
        protected override bool Matches(MaxObjectViolatedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            // Fires only for shapeless violations with a positive weight; Shape.Nothing with zero
            // weight does not match.
            return ev.ObjectWeight > 0 && ev.Shape == Shape.Nothing;
        }
    }
    
    public class MaxObjectsAmountTrigger : AnalyticsEventTrigger<MaxObjectViolatedEvent>
    {
        protected override bool Matches(MaxObjectViolatedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            // Any violation with a set shape counts here, whatever its weight.
            return ev.Shape != Shape.Nothing;
        }
    }
    
    public class WeaponDetectedTrigger : AnalyticsEventTrigger<WeaponAppearedEvent>
    {
        
    }
    
    public class NoTopCoverallsTrigger : AnalyticsEventTrigger<NoTopCoverallsEvent>
    {
        
    }
    
    public class NoBottomCoverallsTrigger : AnalyticsEventTrigger<NoBottomCoverallsEvent>
    {
        
    }
    
    public class SabotageDetectedEventTrigger : AnalyticsEventTrigger<SabotageDetectedEvent>
    {
        
    }
    
    public class MaxVolumeViolatedEventTrigger : AnalyticsEventTrigger<MaxVolumeViolatedEvent>
    {
        
    }
    
    public class MinVolumeViolatedEventTrigger : AnalyticsEventTrigger<MinVolumeViolatedEvent>
    {
        
    }
    
    public class MaxAreaViolatedEventTrigger : AnalyticsEventTrigger<MaxAreaViolatedEvent>
    {
        
    }
}
