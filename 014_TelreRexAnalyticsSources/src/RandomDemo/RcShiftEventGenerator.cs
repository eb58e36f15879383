/*
 * Emits demo shift-detected events whose content follows a call counter. _count rises on every
 * Create and decides whether a fresh anchor description is built from the configured anchors. The
 * region is a randomly chosen configured anchor, or a fixed central box when none are configured.
 */
using System.Drawing;
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

public class RcShiftEventGenerator : IRandomEventGenerator
{
    private int _count;
    private readonly RcShiftDetectorSettings _settings;
 

    public TimeSpan TimeForEvent { get; set; } = TimeSpan.FromSeconds(3);
    private readonly int _shiftEventCount = 6;
    private readonly int _updateAnchorsCount = 3;
    private readonly RandomThings _random = new RandomThings();

    public RcShiftEventGenerator(RcShiftDetectorSettings settings)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }
    
    public AnalyticsEvent Create(DateTime timestamp)
    {
        _count++;
        var anchorVector = new AnchorVector(true,0, "",DateTime.Now);
        // Calls 1, 3, 6, 9 and so on get a vector from GenerateVector; every other call keeps the
        // placeholder with an empty string.
        var needCreateVector = _count % _updateAnchorsCount == 0 || _count == 1;
        if(needCreateVector)
            anchorVector = GenerateVector(timestamp);
      
        var rectangle = new RectangleF(0.4f, 0.4f, 0.2f, 0.2f);
        
        var anchors = _settings.Anchors;

        if (anchors.Count > 0)
        {
            var anchor = anchors[_random.RandomPercent(0, _settings.Anchors.Count)];
            // Width and Height are reduced by X and Y: an anchor with X 0.2 and Width 0.5 gives a
            // rectangle 0.3 wide.
            rectangle = new RectangleF(anchor.X, anchor.Y, anchor.Width - anchor.X, anchor.Height - anchor.Y);
        }
 
        
        
        return new ShiftDetectedEvent
        {
            ID = Guid.NewGuid(),
            EventTime = timestamp,
            AnchorVector = anchorVector,
            Region = rectangle,
            ClassConfidence = _random.RandomFloat(0.0f,1.0f),
            ClassType = (_count % _shiftEventCount == 0) ? (ObjectClassType.Unclassified) : ObjectClassType.Human,
        };
    }

    private AnchorVector GenerateVector(DateTime timestamp)
    {
        var vector = $"{timestamp} {_count/_updateAnchorsCount} -> ";
        foreach (var anchor in _settings.Anchors)
        {
            vector += $"{anchor.ID}:({anchor.X};{anchor.Y};{anchor.Width};{anchor.Height})| ";
        }
        
        return new AnchorVector(false,vector.Length,vector, DateTime.Now);
    }
}
