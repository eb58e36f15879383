/*
 * Draws person overlays for faces that come with a recognition result, which are the events the
 * face detection detector skips. Each event becomes a view model off the UI thread; a track is
 * then created or updated by ID through UiTaskFactory. Draw drops expired tracks and replays due
 * nodes into one PersonDrawable per track.
 */
using Catel.IoC;

using TelreRex.Client.Models.Analytics;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

public class FaceRecognitionDetector : ActiveDetectorBase
{
    public override AnalyticsModule DetectorType { get; } = AnalyticsModules.FaceRecognition;
    private IPersonsDictionaryService PersonsDictionaryService { get; }

    public FaceRecognitionDetector():base( typeof( FaceDetectedEvent ) )
    {
        var resolver = this.GetDependencyResolver();
        PersonsDictionaryService = resolver.Resolve<IPersonsDictionaryService>() ?? throw new ArgumentNullException(nameof(PersonsDictionaryService));
    }

    protected override async Task OnNewEventAsync( AnalyticsEvent ev )
    {
        if( ev is not FaceDetectedEvent faceEvent )
        {
            return;
        }

        if( faceEvent.Recognition == null )
        {
            return;
        }

        var eventViewModel = await AnalyticsEventsFactory.CreateFaceEventAsync( faceEvent, EventContext.Realtime ).ConfigureAwait( false );

        // Tracks is changed only through UiTaskFactory, on the context captured at construction.
        await UiTaskFactory.StartNew( () =>
        {
            var track = Tracks.OfType<RecognitionTrack>().FirstOrDefault( x => x.ID == ev.ID );
            if( track != null )
            {
                track.Update( eventViewModel );
            }
            else
            {
                Tracks.Add( new RecognitionTrack( eventViewModel ) );
            }
        } ).ConfigureAwait( false );
    }

    public override void Draw( DateTime date )
    {
        HasChanges = false;
        if( Tracks.Count == 0 )
        {
            return;
        }

        DeleteOldest( date );
        // Every node whose time has come is consumed, and each one replaces the track's
        // PersonDrawable, so only the latest due node stays visible. With nodes at 10.0, 10.1 and
        // 10.5 s and a date of 10.2 s, the first two are dequeued, the 10.1 box remains and the
        // 10.5 node waits.
        foreach( var track in Tracks.ToList() )
        {
            while( track.Nodes.Count > 0 )
            {
                var node = track.Nodes.Peek();
                if( date < node.Time )
                {
                    break;
                }

                HasChanges = true;
                //remove recognized face drawable
                Drawables.RemoveAll( x => x is PersonDrawable overlay && overlay.ID == track.ID );
                if( track.Nodes.Dequeue() is not TrackRectNode tn )
                {
                    continue;
                }

                if( track is not RecognitionTrack recognitionTrack )
                {
                    continue;
                }

                Drawables.Add( new PersonDrawable( tn.Region, recognitionTrack.PersonData, recognitionTrack.ID ) );
            }
        }

        // ReDraw fires at most once per call, including when DeleteOldest made the only change.
        if( HasChanges )
        {
            OnReDraw();
        }
    }

    private void DeleteOldest( DateTime date )
    {
        if( Tracks.Count == 0 )
        {
            return;
        }

        // Iterating a copy lets tracks be removed inside the loop. A track and its PersonDrawable
        // are dropped once date reaches the track's DeletedTime.
        foreach( var track in Tracks.ToList() )
        {
            if( date < track.DeletedTime )
            {
                continue;
            }

            HasChanges = true;
            Tracks.Remove( track );
            Drawables.RemoveAll( x => x is PersonDrawable overlay && overlay.ID == track.ID );
        }
    }
}
