/*
 * Binary ACK command that carries a frame count as four bytes.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
	public sealed class RequestArchiveFramesCommand : BinaryCommand
	{
		public int FramesCount { get; }

		internal override BinaryCommands Command { get; } = BinaryCommands.ACK;

		public RequestArchiveFramesCommand(int framesCount)
		{
			FramesCount = framesCount;
		}

		[NotNull]
		protected override byte[] GetData()
		{
			// BitConverter uses machine byte order, so a count of 10 on a little-endian machine
			// gives 0A 00 00 00.
			byte[] filterData = BitConverter.GetBytes(FramesCount);

			return filterData;
		}
	}
}
