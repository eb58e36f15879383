/*
 * Disk-info request whose command code alone is the message, with no payload.
 */
namespace TelreRex
{
    public sealed class GetDiskInfoCommand : BinaryCommand
    {
        internal override BinaryCommands Command { get; } = BinaryCommands.GET_DISKINFO;

        protected override byte[] GetData() => EmptyData;
    }
}
