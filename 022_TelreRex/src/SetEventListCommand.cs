/*
 * Replaces the server's event list, serializing every TelreRexEvent as six consecutive 32-bit
 * integers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace TelreRex
{
    internal sealed class SetEventListCommand : BinaryCommand
    {
        internal override BinaryCommands Command { get; } = BinaryCommands.SET_EVENTLIST;

        public List<TelreRexEvent> EventList { get; }

        public SetEventListCommand([NotNull] List<TelreRexEvent> eventList)
        {
            EventList = eventList ?? throw new ArgumentNullException(nameof(eventList));
        }

        protected override unsafe byte[] GetData()
        {
            // The buffer size comes from the marshalled struct size, while the loop writes 24
            // bytes per event. Two events give 48 bytes if the struct marshals as 24.
            var size = EventList.Count * Marshal.SizeOf(typeof(TelreRexEvent));
            // An empty list still yields a one-byte zero array rather than an empty payload.
            var data = new byte[size != 0 ? size : 1];
            var evList = EventList;
            fixed (byte* pData = data)
            {
                var pPtr = pData;
                for (var count = 0; count < evList.Count; count++)
                {
                    var ev = evList[count];
                    *(int*)pPtr = (int)ev.EventType;
                    pPtr += 4;
                    *(int*)pPtr = ev.Address;
                    pPtr += 4;
                    *(int*)pPtr = ev.Argument;
                    pPtr += 4;
                    *(int*)pPtr = ev.MacrosID;
                    pPtr += 4;
                    *(int*)pPtr = (int)ev.Behavior;
                    pPtr += 4;
                    *(int*)pPtr = ev.Access;
                    pPtr += 4;
                }
            }
            return data;
        }
    }
}
