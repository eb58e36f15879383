/*
 * Macros-list request with an empty payload; the command code alone is sent.
 */
namespace TelreRex
{
    public sealed class GetMacrosListCommand : BinaryCommand
    {
        internal override BinaryCommands Command { get; } = BinaryCommands.GET_MACROSLIST;

        protected override byte[] GetData() => EmptyData;
    }
}
