/*
 * Sends a SET_DETECTOR binary command whose 434-byte payload is the channel id, the timezone byte
 * and a mask of exactly 27 × 16 = 432 bytes.
 */
using System;
using System.IO;

namespace TelreRex.Messaging
{
    internal sealed class SetDetectorMaskCommand : BinaryCommand
    {
        private const int DetectorMaskSize = 27 * 16;

        public SetDetectorMaskCommand(byte channelID, byte timezone, byte[] mask)
        {
            ChannelID = channelID;
            Timezone = timezone;
            // The array is kept by reference, so changes the caller makes after construction
            // appear in the payload.
            Mask = mask ?? throw new ArgumentNullException(nameof(mask));

            // A null mask fails before the length check. Any length other than 432 is rejected, so
            // the mask always fills the payload array exactly.
            if (mask.Length != DetectorMaskSize)
            {
                throw new ArgumentException("Mask size is invalid!", nameof(mask));
            }
        }

        internal override BinaryCommands Command { get; } = BinaryCommands.SET_DETECTOR;

        public byte ChannelID { get; }
        public byte Timezone { get; }
        public byte[] Mask { get; }

        protected override byte[] GetData()
        {
            var pack = new byte[DetectorMaskSize + 2];

            using (var stream = new MemoryStream(pack))
            {
                stream.WriteByte(ChannelID);
                stream.WriteByte(Timezone);
                stream.Write(Mask, 0, Mask.Length);
            }

            return pack;
        }
    }
}
