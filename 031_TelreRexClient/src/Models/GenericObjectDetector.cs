/*
 * Default detector that turns every analytics event into a timed track and draws each track's
 * latest due rectangle with its description. OnNewEventAsync builds the view model, then adds the
 * track and requests a redraw on the captured context. Draw expires old tracks and plays due nodes
 * into EventDrawables.
 */
using TelreRex.Client.Models.Analytics;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

public class GenericObjectDetector : ActiveDetectorBase
{
    public override AnalyticsModule DetectorType { get; }
    public GenericObjectDetector( AnalyticsModule detectorType, params Type[] analyticsEventTypes ):base( analyticsEventTypes )
    {
        DetectorType = detectorType;
    }

    protected override async Task OnNewEventAsync( AnalyticsEvent ev )
    {
        var eventViewModel = await AnalyticsEventsFactory.GetEventViewModelAsync( ev, EventContext.Realtime ).ConfigureAwait( false );

        await UiTaskFactory.StartNew( () =>
        {
            AddTrack( eventViewModel );
            OnReDraw();
        } ).ConfigureAwait( false );

    }

    protected virtual void AddTrack( AnalyticsEventViewModel ev )
    {
        // Adds one new track per event, with a three-second hold period; events with the same ID
        // are not merged here.
        Tracks.Add(new GenericTrack( ev, TimeSpan.FromSeconds( 3 ) ));
    }

    public override void Draw( DateTime date )
    {
        HasChanges = false;
        if( Tracks.Count == 0 )
        {
            return;
        }

        DeleteOldest( date );
        foreach( var track in Tracks.ToList() )
        {
            while( track.Nodes.Count > 0 )
            {
                var node = track.Nodes.Peek();
                if( date < node.Time )
                {
                    break;
                }

                // AddDrawable must dequeue a node, or this loop never ends; every override has to
                // keep that rule.
                AddDrawable( track );
                HasChanges = true;
            }
        }

        if( HasChanges )
        {
            OnReDraw();
        }
    }

    protected virtual void AddDrawable( IEventTrack track )
    {
        Drawables.RemoveAll( x => x is EventDrawable overlay && track.ID == overlay.ID );

        if( track.Nodes.Dequeue() is not TrackRectNode node )
        {
            return;
        }

        if( track is not GenericTrack eventTrack )
        {
            return;
        }

        var drawable = new EventDrawable( track.ID, eventTrack.Description, node.Region );
        Drawables.Add( drawable );
    }

    private void DeleteOldest( DateTime date )
    {
        // Cast throws if Tracks holds anything other than a GenericTrack, and the copy allows
        // removal during the loop. A track is removed once date is at or past its DeletedTime.
        foreach( var track in Tracks.Cast<GenericTrack>().ToList() )
        {
            track.UpdateTime( date );
            if( date >= track.DeletedTime )
            {
                HasChanges = true;
                Tracks.Remove( track );
                Drawables.RemoveAll( x => x is EventDrawable overlay && track.ID == overlay.ID );
            }
        }
    }
}
