/*
 * Asks for a channel's detector mask in one time zone; the payload is two bytes: channel ID, then
 * time zone.
 */
namespace TelreRex
{
    public sealed class GetDetectorMaskCommand : BinaryCommand
    {
        internal override BinaryCommands Command { get; } = BinaryCommands.GET_DETECTOR;

        public byte ChannelID { get; }
        public byte Timezone { get; }

        public GetDetectorMaskCommand(byte channelID, byte timezone)
        {
            ChannelID = channelID;
            Timezone = timezone;
        }

        protected override byte[] GetData() => new byte[] { ChannelID, Timezone };
    }
}
