/*
 * Object detector variant that draws person-control tracks as NoFaceMaskEventDrawable items.
 */
using System;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

public class PersonControlDetector : GenericObjectDetector
{
    public PersonControlDetector(AnalyticsModule detectorType, params Type[] analyticsEventTypes) 
        : base(detectorType, analyticsEventTypes)
    {
    }

    protected override void AddDrawable(IEventTrack track)
    {
        // Replaces any earlier drawable of the same track. It then dequeues one node and draws its
        // region when that node is a rect node of a GenericTrack.
        Drawables.RemoveAll(x => x is EventDrawable eventDrawable && eventDrawable.ID == track.ID);
        if (track.Nodes.Dequeue() is TrackRectNode node && track is GenericTrack personTrack)
        {
            NoFaceMaskEventDrawable personDrawable = new(track.ID, personTrack.Description, node.Region);
            Drawables.Add(personDrawable);
        }
    }
}
