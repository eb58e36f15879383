/*
 * Simulates helmet and vest alerts for the demo source. The single-event Create returns one event
 * of either kind at a random region. The multiple-event Create returns alerts for one random
 * region, limited to the kinds that settings require. Confidence is drawn from the configured
 * sensitivity up to 1.0.
 */
using System;
using System.Collections.Generic;
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo.RockChip;

public class RcPPEDetectorSettingsEventGenerator : IRandomEventGenerator, IRandomMultipleEventGenerator
{
    private readonly RandomThings _random = new RandomThings();
    private readonly RcPPEDetectorSettings _settings;
    /// <summary>
    /// Filled once in the constructor; its count bounds the number drawn in the multiple-event
    /// Create.
    /// </summary>
    private readonly List<Type> _types = new();

    public RcPPEDetectorSettingsEventGenerator(RcPPEDetectorSettings settings)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));

        // If neither helmet nor vest is required, _types stays empty, and the multiple-event
        // Create then returns no alerts.
        if (_settings.RequireHelmet)
            _types.Add(typeof(NoHelmetEvent));
        if (_settings.RequireVest)
            _types.Add(typeof(NoVestEvent));
    }

    public TimeSpan TimeForEvent { get; set; }

    private NoProtectiveEquipmentEvent CreateEvent()
    {
        // Next(0, 2) yields 0 or 1 with equal chance, so each kind is returned about half the
        // time.
        return _random.RandomPercent(0, 2) switch
        {
            0 => new NoHelmetEvent(),
            1 => new NoVestEvent(),
            _ => new NoHelmetEvent()
        };
    }

    /// <summary>
    /// Each call gets its own region and confidence, unrelated to any earlier call.
    /// </summary>
    public AnalyticsEvent Create(DateTime timestamp)
    {
        var event_ = CreateEvent();

        event_.EventTime = timestamp;
        event_.Region = _random.RandomRect();
        event_.NoEquipmentConfidence = GetConfidence();
        event_.ID = Guid.NewGuid();
        return event_;
    }

    /// <summary>
    /// Called only by the multiple-event Create, which passes the same region to every alert it
    /// builds in one call.
    /// </summary>
    private AnalyticsEvent CreateNoHelmet(DateTime timestamp, System.Drawing.RectangleF humanBoundingBox)
    {
        var event_ = new NoHelmetEvent();

        event_.EventTime = timestamp;
        event_.Region = humanBoundingBox;
        event_.NoEquipmentConfidence = GetConfidence();
        event_.ID = Guid.NewGuid();
        return event_;
    }

    private AnalyticsEvent CreateNoVest(DateTime timestamp, System.Drawing.RectangleF humanBoundingBox)
    {
        var event_ = new NoVestEvent();

        event_.EventTime = timestamp;
        event_.Region = humanBoundingBox;
        event_.NoEquipmentConfidence = GetConfidence();
        event_.ID = Guid.NewGuid();
        return event_;
    }

    /// <summary>
    /// A Sensitivity of 0.25 sets the lower bound to 25, so confidence falls between 0.25 and 1.00.
    /// A bound above 101 makes Next throw.
    /// </summary>
    private float GetConfidence() => _random.RandomPercent((int)(_settings.Sensitivity * 100.0f), 101) / 100.0f;

    IReadOnlyList<AnalyticsEvent> IRandomMultipleEventGenerator.Create(DateTime timestamp)
    {
        var list = new List<AnalyticsEvent>();
        if (_types.Count == 0)
            return list;
        // One type always gives 0; two types give 0 or 1.
        var number = _random.RandomPercent(0, _types.Count);
        // The region is drawn before the case is chosen so that paired alerts share it.
        var region = _random.RandomRect();
        switch (number)
        {
            case 0:
                // With a single required kind this returns that kind; with both required, it
                // returns either one.
                var type = _random.RandomElement(_types);
                if (type == typeof(NoHelmetEvent))
                    list.Add(CreateNoHelmet(timestamp, region));
                if (type == typeof(NoVestEvent))
                    list.Add(CreateNoVest(timestamp, region));
                break;
            // Reached only when both kinds are required, giving a helmet alert and a vest alert
            // for the same region.
            case 1:
                list.Add(CreateNoHelmet(timestamp, region));
                list.Add(CreateNoVest(timestamp, region));
                break;
            default:
                list.Add(CreateNoHelmet(timestamp, region));
                break;
        }

        return list;
    }
}
