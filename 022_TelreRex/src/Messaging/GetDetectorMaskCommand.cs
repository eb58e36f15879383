/*
 * Requests a detector mask with a GET_DETECTOR binary command whose payload is two bytes: the
 * channel id followed by the timezone byte.
 */
namespace TelreRex.Messaging
{
    internal sealed class GetDetectorMaskCommand : BinaryCommand
    {
        public GetDetectorMaskCommand(byte channelID, byte timezone)
        {
            ChannelID = channelID;
            Timezone = timezone;
        }

        internal override BinaryCommands Command { get; } = BinaryCommands.GET_DETECTOR;

        public byte ChannelID { get; }
        public byte Timezone { get; }

        protected override byte[] GetData() => new[] { ChannelID, Timezone };
    }
}
