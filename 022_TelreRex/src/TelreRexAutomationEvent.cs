/*
 * Wraps a raw automation event in a public read-only view; subclasses mark the event kind, and the
 * user kind exposes its Argument as the user event ID.
 */
namespace TelreRex
{
    public abstract class TelreRexAutomationEvent
    {
        internal AutomationEvent AutomationEvent { get; }
        public int Address => AutomationEvent.Address;
        public int Argument => AutomationEvent.Argument;
        public int MacrosID => AutomationEvent.MacrosID;
        public EventBehavior Behavior => AutomationEvent.Behavior;
        public int Access => AutomationEvent.Access;

        internal TelreRexAutomationEvent(AutomationEvent automationEvent)
        {
            this.AutomationEvent = automationEvent;
        }
    }

    public class UnknownAutomationEvent : TelreRexAutomationEvent
    {
        internal UnknownAutomationEvent(AutomationEvent automationEvent)
            : base(automationEvent)
        {}
    }

    public class UserAutomationEvent : TelreRexAutomationEvent
    {
        public int UserEventID => AutomationEvent.Argument;

        internal UserAutomationEvent(AutomationEvent automationEvent)
            : base(automationEvent)
        {}

        /// <summary>
        /// Builds a user event with only EventType set; every other field, including the Argument
        /// read as UserEventID, stays as AutomationEvent's own construction leaves it.
        /// </summary>
        public UserAutomationEvent() : this(new AutomationEvent{EventType = EventType.User})
        {}
    }
}
