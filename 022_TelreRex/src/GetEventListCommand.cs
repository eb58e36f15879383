/*
 * Event-list request with an empty payload; the command code alone is sent.
 */
namespace TelreRex
{
    public sealed class GetEventListCommand : BinaryCommand
    {
        internal override BinaryCommands Command { get; } = BinaryCommands.GET_EVENTLIST;

        protected override byte[] GetData() => EmptyData;
    }
}
