/*
 * Requests the macro list with the GET_MACROSLIST code and no payload.
 */
namespace TelreRex.Messaging
{
	internal sealed class GetMacrosListCommand : BinaryCommand
	{
		internal override BinaryCommands Command { get; } = BinaryCommands.GET_MACROSLIST;

		protected override byte[] GetData() => EmptyData;
	}
}
