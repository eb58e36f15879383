/*
 * Holds person checkpoint view models, counting them by the wrapped event's runtime type; the
 * object type is the runtime type of the event's ObjectClassType value.
 */
using System;

namespace TelreRex.Client.ViewModels
{
    public class PersonCheckpointEventsViewModelCollection : EventsCollection<PersonCheckpointEventViewModel>
    {
        protected override Type GetEventType(PersonCheckpointEventViewModel ev) => ev.Event.GetType();
        protected override Type GetObjectType(PersonCheckpointEventViewModel ev) => ev.Event.ObjectClassType.GetType();

        public PersonCheckpointEventsViewModelCollection()
        {
        }
    }
}
