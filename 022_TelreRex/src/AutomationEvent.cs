/*
 * Plain mutable record of one automation event's type, address, argument, macro, behaviour and
 * access.
 */
using TelreRex.Messaging;

namespace TelreRex {
	internal struct AutomationEvent {
		public EventType EventType;
		public int Address;
		public int Argument;
		public int MacrosID;
		public EventBehavior Behavior;
		public int Access;
	}
}
