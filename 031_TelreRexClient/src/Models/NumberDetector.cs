/*
 * Shows recognized numbers as region drawables, with wagon and license plate variants that differ
 * only in DetectorType. Each NumberDetectedEvent becomes its own NumberTrack, added on the UI task
 * factory. Draw consumes the track nodes that are due at the given time and replaces the track's
 * previous drawable with a NumberDrawable for the newest region. Before that, DeleteOldest removes
 * tracks whose DeletedTime has passed, along with their drawables.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using System.Collections.Generic;
using TelreRex.Client.Models.Analytics;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;

namespace TelreRex.Client.Models;

public abstract class NumberDetector : ActiveDetectorBase
{
    public override AnalyticsModule DetectorType { get; }

    protected NumberDetector(Type[] analyticsEventTypes) : base(analyticsEventTypes) { }

    protected override async Task OnNewEventAsync(AnalyticsEvent ev)
    {
        if (ev is not NumberDetectedEvent context)
            return;
        // Built without cancellation, unlike the heatmap detector's lifetime-bound call.
        var eventViewModel = await AnalyticsEventsFactory.GetEventViewModelAsync(context, EventContext.Realtime, CancellationToken.None).ConfigureAwait(false);

        await UiTaskFactory.StartNew(() =>
        {
            AddTrack(eventViewModel);
            OnReDraw();
        }).ConfigureAwait(false);
    }

    public override void Draw(DateTime date)
    {
        HasChanges = false;
        if (Tracks.Count == 0)
            return;
        DeleteOldest(date);
        foreach (var track in Tracks.ToList())
        {
            while (track.Nodes.Count > 0)
            {
                var item = track.Nodes.Peek();
                if (date < item.Time)
                    break;

                AddDrawable(track);
                HasChanges = true;
            }
        }
        if (HasChanges)
            OnReDraw();
    }

    private void AddTrack(AnalyticsEventViewModel ev)
    {
        // Events are not merged, so each one adds a separate track.
        Tracks.Add(new NumberTrack(ev));
    }

    private void AddDrawable(IEventTrack track)
    {
        // Removes the track's previous drawable first, so each track shows only its latest region.
        Drawables.RemoveAll(x => x is EventDrawable y && track.ID == y.ID);
        // The node is dequeued whatever its type, which makes the while loop in Draw always
        // advance. Nodes that are not rect nodes are dropped without a drawable.
        if (track.Nodes.Dequeue() is TrackRectNode node && track is NumberTrack numberTrack)
        {
            var wagonNumberDrawable = new NumberDrawable(track.ID, numberTrack.Description, numberTrack.Number, node.Region);
            Drawables.Add(wagonNumberDrawable);
        }
    }

    private void DeleteOldest(DateTime date)
    {
        if (Tracks.Count == 0)
            return;
        foreach (var track in Tracks.ToList())
        {
            // A track whose DeletedTime equals the date is already removed.
            if (date >= track.DeletedTime)
            {
                HasChanges = true;
                Tracks.Remove(track);
                Drawables.RemoveAll(x => x is NumberDrawable begin && begin.ID == track.ID);
            }
        }
    }
}

public class WagonNumberDetector : NumberDetector
{
    public override AnalyticsModule DetectorType { get; } = AnalyticsModules.WagonRecognition;

    /// <summary>
    /// The caller chooses the event types; only the module is fixed here.
    /// </summary>
    public WagonNumberDetector(params Type[] analyticsEventTypes) 
        : base(analyticsEventTypes)
    {
    }
}

public class LicensePlateDetector : NumberDetector
{
    public override AnalyticsModule DetectorType { get; } = AnalyticsModules.LicensePlateRecognition;
    
    public LicensePlateDetector(params Type[] analyticsEventTypes) 
        : base(analyticsEventTypes)
    {
    }
}
