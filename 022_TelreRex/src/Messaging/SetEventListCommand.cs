/*
 * Sends the whole automation event list as one binary payload. For each event it writes the type,
 * address, argument, macro id, behavior and access in that order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using JetBrains.Annotations;

using TelreRex.Utils;

namespace TelreRex.Messaging
{
	internal sealed class SetEventListCommand : BinaryCommand
	{
		internal override BinaryCommands Command { get; } = BinaryCommands.SET_EVENTLIST;

		public List<AutomationEvent> EventList { get; }

		public SetEventListCommand([NotNull] List<AutomationEvent> eventList)
		{
			EventList = eventList ?? throw new ArgumentNullException(nameof(eventList));
		}

		protected override byte[] GetData()
		{
			int structSize = Marshal.SizeOf(typeof(AutomationEvent));
			int eventCount = EventList.Count;
			int dataLength = structSize * eventCount;

			// The buffer size is the marshalled struct size times the event count, so 3 events
			// give three times that size. An empty list still yields one zero byte.
			byte[] result = new byte[dataLength > 0 ? dataLength : 1];

			var writer = new BytesWriter(result);
			foreach (var e in EventList)
			{
				writer.Write((int)e.EventType);
				writer.Write(e.Address);
				writer.Write(e.Argument);
				writer.Write(e.MacrosID);
				writer.Write((int)e.Behavior);
				writer.Write(e.Access);
			}

			return result;
		}
	}
}
