/*
 * Binary PLAY command whose data is a single byte holding the PlayDirection value.
 */
using JetBrains.Annotations;
using TelreRex.Archive;
using TelreRex.Utils;

namespace TelreRex
{
	public sealed class PlayArchiveCommand : BinaryCommand
	{
		internal PlayDirection PlayDirection { get; }

		internal override BinaryCommands Command { get; } = BinaryCommands.PLAY;

		internal PlayArchiveCommand(PlayDirection playDirection)
		{
			PlayDirection = playDirection;
		}

		[NotNull]
		protected override byte[] GetData()
		{
			// Inside unchecked the cast cannot throw, and any value keeps only its low byte.
			return new[] { unchecked((byte)PlayDirection) };
		}
	}
}
