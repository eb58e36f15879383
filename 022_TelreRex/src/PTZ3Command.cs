/*
 * Binary PTZ3 command whose data is three leading bytes followed by command bytes from the caller.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex
{
	public class PTZ3Command : BinaryCommand
	{
		internal override BinaryCommands Command { get; } = BinaryCommands.PTZ3;
		public byte ChannelID { get; }
		public byte Delay { get; }
		public byte Priority { get; }
		public byte[] CommandData { get; }
		public PTZ3Command(
			byte channelID,
			byte delay,
			byte priority,
			[NotNull] byte[] commandData)
		{
			ChannelID = channelID;
			Delay = delay;
			Priority = priority;
			// Only the array reference is stored, so its contents are read again on each
			// serialization.
			CommandData = commandData ?? throw new ArgumentNullException(nameof(commandData));
		}

		protected override byte[] GetData()
		{
			// The layout is channel, delay, priority, then CommandData, so 2 command bytes give 5
			// data bytes and a 22-byte packet.
			var data = new byte[3 + CommandData.Length];
			data[0] = ChannelID;
			data[1] = Delay;
			data[2] = Priority;
			CommandData.CopyTo(data, 3);
			return data;
		}
	}
}
