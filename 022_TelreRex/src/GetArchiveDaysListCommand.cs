/*
 * Binary request with no data, so its body holds only the command byte.
 */
using JetBrains.Annotations;

namespace TelreRex
{
	public sealed class GetArchiveDaysListCommand : BinaryCommand
	{
		internal override BinaryCommands Command { get; }

		[NotNull]
		protected override byte[] GetData()
		{
			return EmptyData;
		}
	}
}
