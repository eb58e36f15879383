/*
 * Binary GET_CLIENTLIST request with no data, so the body is one byte and the packet is 17 bytes.
 */
using JetBrains.Annotations;

namespace TelreRex
{
	public sealed class GetClientListCommand : BinaryCommand
	{
		internal override BinaryCommands Command { get; } = BinaryCommands.GET_CLIENTLIST;

		[NotNull]
		protected override byte[] GetData()
		{
			return EmptyData;
		}
	}
}
