/*
 * Shows speed detections as drawables. Each SpeedDetectedEvent becomes a view model and then a new
 * SpeedTrack on the UI task factory. Draw, given the current time, consumes the due nodes of every
 * track and shows a SpeedDrawable with the track's speed, region and units settings. DeleteOldest
 * runs first and removes tracks whose DeletedTime has come, together with their speed drawables.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.Models.Analytics;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;

namespace TelreRex.Client.Models;

public class SpeedDetector : ActiveDetectorBase
{
    public override AnalyticsModule DetectorType { get; } = AnalyticsModules.SpeedDirection;

    public SpeedDetector(params Type[] analyticsEventTypes) : base(analyticsEventTypes)
    {

    }

    protected override async Task OnNewEventAsync(AnalyticsEvent ev)
    {
        if (ev is not SpeedDetectedEvent se)
            return;
        var eventViewModel = await AnalyticsEventsFactory.GetEventViewModelAsync(se, EventContext.Realtime, CancellationToken.None).ConfigureAwait(false);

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
                // Stops at the first node later than the date, so all nodes at or before it are
                // consumed in this call.
                if (date < item.Time)
                    break;

                AddDrawable(track);
                HasChanges = true;
            }
        }
        if (HasChanges)
            OnReDraw();
    }

    /// <summary>
    /// Overridable, but the default AddDrawable only draws SpeedTrack instances, so another track
    /// type would need both overridden.
    /// </summary>
    protected virtual void AddTrack(AnalyticsEventViewModel ev)
    {
        Tracks.Add(new SpeedTrack(ev));
    }

    protected virtual void AddDrawable(IEventTrack track)
    {
        Drawables.RemoveAll(x => x is EventDrawable y && track.ID == y.ID);
        // Dequeues before the type check so that Draw's loop always advances. Nodes that are not
        // rect nodes are discarded.
        if (track.Nodes.Dequeue() is TrackRectNode node && track is SpeedTrack speedTrack)
        {
            var speedDrawable = new SpeedDrawable(track.ID, speedTrack.Description, speedTrack.Speed, node.Region, speedTrack.UnitsSettings);
            Drawables.Add(speedDrawable);
        }
    }

    private void DeleteOldest(DateTime date)
    {
        if (Tracks.Count == 0)
            return;
        foreach (var track in Tracks.ToList())
        {
            if (date >= track.DeletedTime)
            {
                HasChanges = true;
                Tracks.Remove(track);
                Drawables.RemoveAll(x => x is SpeedDrawable begin && begin.ID == track.ID);
            }
        }
    }
}
