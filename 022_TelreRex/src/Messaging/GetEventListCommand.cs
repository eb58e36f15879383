/*
 * Requests the event list with the GET_EVENTLIST code and an empty payload.
 */
namespace TelreRex.Messaging
{
	internal sealed class GetEventListCommand : BinaryCommand
	{
		internal override BinaryCommands Command { get; } = BinaryCommands.GET_EVENTLIST;

		protected override byte[] GetData() => EmptyData;
	}
}
