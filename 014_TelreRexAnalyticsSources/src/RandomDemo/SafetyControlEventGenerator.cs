/*
 * Produces demo safety-violation events. Create reads the body-part flags from the settings, and
 * GenerateEv picks one set flag at random and builds the matching unsafe-event type with a random
 * zone. Create then fills in the timestamp, a random region, a fresh event GUID and a random
 * object ID.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

public class SafetyControlEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random;
    private readonly SafetyDetectorSettings _settings;

    public SafetyControlEventGenerator(SafetyDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public TimeSpan TimeForEvent { get; set; }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        // Parts is cast to the BodyPart flags enum and must contain at least one of Legs, Body,
        // Hands or Head, because an empty candidate list cannot be indexed.
        var ev = GenerateEv((BodyPart)_settings.Parts);
   
        ev.EventTime = timestamp;
        ev.Region = _random.RandomRect03();
        ev.ID = Guid.NewGuid();
        ev.ObjectID = _random.RandomID();
        return ev;
    }

    private SafetyEvent GenerateEv(BodyPart bodyPart)
    {
        // Candidates are collected in the fixed order Legs, Body, Hands, Head; for Parts = Legs |
        // Head the list is [Legs, Head], and index 1 yields a HeadUnsafeEvent.
        List<BodyPart> posibleEvents = new List<BodyPart>();
        if ((bodyPart & BodyPart.Legs) != 0)
            posibleEvents.Add(BodyPart.Legs);
        if ((bodyPart & BodyPart.Body) != 0)
            posibleEvents.Add(BodyPart.Body);
        if ((bodyPart & BodyPart.Hands) != 0)
            posibleEvents.Add(BodyPart.Hands);
        if ((bodyPart & BodyPart.Head) != 0)
            posibleEvents.Add(BodyPart.Head);
        
        var index = _random.RandomPercent(0, posibleEvents.Count);
        SafetyEvent retVal = null;
        
        if (posibleEvents[index] == BodyPart.Body)
        {
            retVal = new BodyUnsafeEvent();
            retVal.ZoneID = _random.RandomPercent(0 , 4);
        }
         
        else if (posibleEvents[index] == BodyPart.Legs)
        {
            retVal = new LegUnsafeEvent();
            retVal.ZoneID = _random.RandomPercent(0 , 4);
        }
        else if (posibleEvents[index] == BodyPart.Hands)
        {
            retVal = new ArmUnsafeEvent();
            retVal.ZoneID = _random.RandomPercent(0 , 4);

        }
        else if (posibleEvents[index] == BodyPart.Head)
        {
            retVal = new HeadUnsafeEvent();
            retVal.ZoneID = _random.RandomPercent(0 , 4);
            
        }
       
        
        return retVal;
    }
}
