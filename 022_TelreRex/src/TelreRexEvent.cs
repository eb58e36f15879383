/*
 * Event record with sequential layout; SetEventListCommand serializes its six fields in this
 * declaration order.
 */
using System.Runtime.InteropServices;

namespace TelreRex
{
    [StructLayout(LayoutKind.Sequential)]
    struct TelreRexEvent
    {
        public EventType EventType;
        public int Address;
        public int Argument;
        public int MacrosID;
        public EventBehavior Behavior;
        public int Access;
    }
}
