/*
 * Binary REWIND command that moves archive playback to a given time.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
	public sealed class RewindArchiveCommand : BinaryCommand
	{
		public DateTime Position { get; }
		internal override BinaryCommands Command { get; } = BinaryCommands.REWIND;

		public RewindArchiveCommand(DateTime position)
		{
			Position = position;
		}

		[NotNull]
		protected override byte[] GetData()
		{
			// TimeConverter reduces the time to an int index, which is sent as its four bytes in
			// machine byte order.
			int timeIndex = TimeConverter.TimeToTimeIndex(Position);
			return BitConverter.GetBytes(timeIndex);
		}
	}
}
