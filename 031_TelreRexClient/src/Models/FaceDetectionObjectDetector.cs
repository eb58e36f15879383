/*
 * Draws boxes for faces that carry no recognition result. It reuses the generic detector's Draw
 * loop, but keeps one short-lived track per face ID instead of one track per event.
 */
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

public class FaceDetectionObjectDetector : GenericObjectDetector
{
    /// <summary>
    /// Hold period given to each new track; it is shorter than the three seconds the base AddTrack
    /// uses.
    /// </summary>
    private TimeSpan HoldPeriod { get; } = TimeSpan.FromMilliseconds( 150 );

    public FaceDetectionObjectDetector():base( AnalyticsModules.FaceDetector, typeof( FaceDetectedEvent ) )
    {
    }

    protected override void AddTrack( AnalyticsEventViewModel ev )
    {
        if( ev is not FaceDetectedEventViewModel faceEvent )
        {
            return;
        }

        if( faceEvent.Recognition != null )
        {
            //ignore face recognition events. Recognizer will paint rectangles with person description
            return;
        }

        // An existing track with the same ID is updated instead of a new one being added, so each
        // face keeps a single box.
        var track = Tracks.FirstOrDefault( x => x.ID == ev.ID );
        if( track != null )
        {
            track.Update( ev );
        }
        else
        {
            Tracks.Add( new GenericTrack( ev, HoldPeriod ) );
        }
    }

    protected override void AddDrawable( IEventTrack track )
    {
        Drawables.RemoveAll( x => x is EventDrawable overlay && track.ID == overlay.ID );

        // The node is dequeued before the type checks, so the base Draw loop still advances when
        // those checks fail.
        if( track.Nodes.Dequeue() is not TrackRectNode node )
        {
            return;
        }

        if( track is not GenericTrack eventTrack )
        {
            return;
        }

        var drawable = new FaceDrawable( eventTrack.ID, node.Region );
        Drawables.Add( drawable );
    }
}
