/*
 * Generates simulated bracelet and frame protective-equipment alerts for the demo source. Create
 * returns one event of either kind at a random region. The multiple-event Create draws one person
 * region and returns one or both alerts sharing it, limited to the kinds enabled in settings.
 * Confidence values start at the configured sensitivity and go up to 1.0.
 */
using System;
using System.Collections.Generic;
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo.RockChip;

public class RcBraceletDetectorEventGenerator : IRandomEventGenerator, IRandomMultipleEventGenerator
{
    private readonly RandomThings _random = new RandomThings();
    private readonly RcBraceletDetectorSettings _settings;
    /// <summary>
    /// Holds the event kinds the multiple-event Create may report, fixed at construction:
    /// NoBraceletEvent always, and NoFrameEvent only when RequireFrame is set.
    /// </summary>
    private readonly List<Type> _types = new();

    public RcBraceletDetectorEventGenerator(RcBraceletDetectorSettings settings)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));

        _types.Add(typeof(NoBraceletEvent));

        if (_settings.RequireFrame)
            _types.Add(typeof(NoFrameEvent));
    }

    public TimeSpan TimeForEvent { get; set; }

    private NoProtectiveEquipmentEvent CreateEvent()
    {
        // Next(0, 2) yields 0 or 1 with equal chance, so each kind comes out about half the time.
        return _random.RandomPercent(0, 2) switch
        {
            0 => new NoBraceletEvent(),
            1 => new NoFrameEvent(),
            _ => new NoBraceletEvent()
        };
    }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        var event_ = CreateEvent();

        event_.EventTime = timestamp;
        event_.Region = _random.RandomRect();
        event_.NoEquipmentConfidence = GetConfidence();
        event_.ID = Guid.NewGuid();
        return event_;
    }

    private AnalyticsEvent CreateNoBracelet(DateTime timestamp, System.Drawing.RectangleF humanBoundingBox)
    {
        var event_ = new NoBraceletEvent();

        event_.EventTime = timestamp;
        event_.Region = humanBoundingBox;
        event_.NoEquipmentConfidence = GetConfidence();
        event_.ID = Guid.NewGuid();
        return event_;
    }

    private AnalyticsEvent CreateNoFrame(DateTime timestamp, System.Drawing.RectangleF humanBoundingBox)
    {
        var event_ = new NoFrameEvent();

        event_.EventTime = timestamp;
        event_.Region = humanBoundingBox;
        event_.NoEquipmentConfidence = GetConfidence();
        event_.ID = Guid.NewGuid();
        return event_;
    }

    /// <summary>
    /// The lower bound is Sensitivity scaled to whole percent, so 0.5 gives 50 to 100, that is,
    /// 0.50 to 1.00. A Sensitivity that pushes the bound past 101 makes Next throw.
    /// </summary>
    private float GetConfidence() => _random.RandomPercent((int)(_settings.Sensitivity * 100.0f), 101) / 100.0f;

    IReadOnlyList<AnalyticsEvent> IRandomMultipleEventGenerator.Create(DateTime timestamp)
    {
        var list = new List<AnalyticsEvent>();
        // Max is exclusive, so when only NoBraceletEvent is listed, number is always 0. With
        // RequireFrame set, number is 0 or 1.
        var number = _random.RandomPercent(0, _types.Count);
        var region = _random.RandomRect();
        switch (number)
        {
            case 0:
                // With one listed type this always picks NoBraceletEvent; with two it picks either
                // one, adding a single alert.
                var type = _random.RandomElement(_types);
                if (type == typeof(NoBraceletEvent))
                    list.Add(CreateNoBracelet(timestamp, region));
                if (type == typeof(NoFrameEvent))
                    list.Add(CreateNoFrame(timestamp, region));
                break;
            case 1:
                // Both alerts share the same region, as for one person missing both items, but
                // each gets its own confidence and ID.
                list.Add(CreateNoBracelet(timestamp, region));
                list.Add(CreateNoFrame(timestamp, region));
                break;
            default:
                list.Add(CreateNoBracelet(timestamp, region));
                break;
        }

        return list;
    }
}
