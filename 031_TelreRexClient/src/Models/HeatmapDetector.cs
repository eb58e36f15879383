/*
 * Shows realtime heatmaps. OnNewEventAsync turns each RealtimeHeatmapEvent into a view model off
 * the UI thread, then merges it into a single HeatmapTrack on the UI task factory. Draw, called
 * with the current play time, pulls due frames from that track into a single HeatmapDrawable.
 * DeleteOldest drops expired tracks together with every drawable.
 */
using System.Threading.Tasks;
using Catel.IoC;
using TelreRex.UICommon;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.Play.Decoding;
using System;
using System.Linq;
using GongSolutions.Wpf.DragDrop.Utilities;
using TelreRex.Client.Models.Analytics;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;

namespace TelreRex.Client.Models;

public class HeatmapDetector : ActiveDetectorBase
{
    private IBitmapSourceDecoder ImageDecoder { get; }
    private readonly Lifetime _lifeTime = new();

    public override AnalyticsModule DetectorType { get; } = AnalyticsModules.Heatmap;

    public HeatmapDetector() : base(new[] { typeof(RealtimeHeatmapEvent) })
    {
        ImageDecoder = this.GetDependencyResolver().Resolve<IBitmapSourceDecoder>() ?? throw new ArgumentNullException(nameof(ImageDecoder));
    }

    protected override async Task OnNewEventAsync(AnalyticsEvent ev)
    {
        if (ev is not RealtimeHeatmapEvent)
            return;
        
        // Built with this detector's own lifetime token rather than an uncancellable one.
        var eventViewModel = await AnalyticsEventsFactory.GetEventViewModelAsync(ev, EventContext.Realtime, _lifeTime.Token).ConfigureAwait(false);

        await UiTaskFactory.StartNew(() =>
        {
            // At most one heatmap track is kept, so a later event updates it instead of adding a
            // second track.
            var track = Tracks.OfType<HeatmapTrack>().FirstOrDefault();
            if (track is not null)
            {
                track.Update(eventViewModel);
            }
            else
            {
                Tracks.Add(new HeatmapTrack(eventViewModel));
            }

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
                // Nodes are consumed in time order up to the given date. For example, with frames
                // at 10:00:01 and 10:00:03, drawing at 10:00:02 takes only the first and leaves
                // the second queued.
                if (date < item.Time)
                    break;
                HasChanges = true;
                if (track.Nodes.Dequeue() is TrackFrameNode node && track is HeatmapTrack)
                {
                    var heatmap = Drawables.OfType<HeatmapDrawable>().FirstOrDefault();
                    if (heatmap is not null)
                    {
                        // When several frames are due in one call, each overwrites the same
                        // picture, so only the latest stays shown.
                        heatmap.Picture = node.Frame;
                    }
                    else
                    {
                        Drawables.Add(new HeatmapDrawable(node.Frame));
                    }
                }
            }
        }

        if (HasChanges)
            OnReDraw();
    }
    protected virtual void DeleteOldest(DateTime date)
    {
        // A track expires when its DeletedTime is at or before the date. Any removal clears every
        // drawable, not only those of the removed track.
        var removedCount = Tracks.RemoveAll(x => x.DeletedTime <= date);
        if(removedCount > 0)
        {
            HasChanges = true;
            Drawables.Clear();
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        _lifeTime.Dispose();
    }
}
