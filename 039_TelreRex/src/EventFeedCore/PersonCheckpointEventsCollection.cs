/*
 * Routes incoming events to the checkpoint sessions held in the ID map. Face events with person
 * data go to every held session that accepts them. Stop and modify events act on the held entry
 * with the matching ID. Any other event is added to the list. Face, stop and modify events are
 * returned but never stored themselves. StatusEventUpdated reports true after a stop and false
 * after a modify or an add.
 */
using System;
using System.Linq;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.EventFeedCore
{
    public class PersonCheckpointEventsCollection:EventsCollection
    {
        /// <summary>
        /// The sender is the affected session or the newly added event; the flag is true only after
        /// a Stop.
        /// </summary>
        public event EventHandler<bool> StatusEventUpdated;
        public override AnalyticsEventViewModel AddRecycledEvent(AnalyticsEventViewModel @event)
        {
            if (@event.ID == null)
                return null;

            if (@event is FaceDetectedEventViewModel fde)
            {
                if (fde.PersonData == null)
                {
                    // Face events without person data are returned unused.
                    return @event;
                }
                
                if (EventIDMap.Values.Count == 0)
                {
                    return @event;
                }

                // Cast throws if any held value is not a PersonCheckpointSessionViewModel, so only
                // sessions may be added to this collection.
                var sessions = EventIDMap.Values.Cast<PersonCheckpointSessionViewModel>()
                    .Where(x => x.AcceptAddEvent(fde)).ToList();
                foreach (var session in sessions)
                {
                    session.AddFaceEvent(@event);
                }
                return @event;
            }
            
            if (@event is StopPersonCheckpointEventViewModel stopEvent)
            {
                if (EventIDMap.Values.Count == 0)
                {
                    return @event;
                }

                // Matched on the stop event's own ID, so a stop event carries the ID of the
                // session it ends.
                var session = EventIDMap.Values.FirstOrDefault(x => x.ID == stopEvent.ID);
                if (session != null)
                {
                    ((PersonCheckpointSessionViewModel)session).Stop();
                    StatusEventUpdated?.Invoke(session, true);
                }
                return @event;
            }
            
            if (@event is ModifyPersonCheckpointEventViewModel modifyEvent)
            {
                if (EventIDMap.Values.Count == 0)
                {
                    return @event;
                }

                var session = EventIDMap.Values.Cast<PersonCheckpointSessionViewModel>()
                    .FirstOrDefault(x => x.ID == modifyEvent.ID);
                if (session != null)
                {
                    session.ModifyEvent(modifyEvent);
                    StatusEventUpdated?.Invoke(session, false);
                }
                return @event;
            }
            
            // Anything else becomes a new entry, trimming the oldest first so the list stays
            // within MaxCount.
            RemoveExcessCore(MaxCount - 1);

            AddCore(@event);
            StatusEventUpdated?.Invoke(@event, false);
            return @event;
        }

        protected override bool CanAddEvent(AnalyticsEventViewModel ev)
        {
            return true;
        }
        
    }
}
