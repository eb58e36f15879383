/*
 * Writes a channel's detector mask for one time zone.
 */
using System;
using System.IO;

namespace TelreRex
{
    public sealed class SetDetectorMaskCommand : BinaryCommand
    {
        /// <summary>
        /// Constructor rejects any mask that is not exactly this long, so GetData's fixed buffer
        /// always fits it exactly.
        /// </summary>
        const int DetectorMaskSize = 432;

        internal override BinaryCommands Command { get; } = BinaryCommands.SET_DETECTOR;

        public byte ChannelID { get; }
        public byte Timezone { get; }
        public byte[] Mask { get; }

        public SetDetectorMaskCommand(byte channelID, byte timezone, byte[] mask)
        {
            ChannelID = channelID;
            Timezone = timezone;
            // The caller's array is stored as is, so changes made to it after construction show up
            // in the serialized data.
            Mask = mask ?? throw new ArgumentNullException(nameof(mask));

            if (mask.Length != DetectorMaskSize)
            {
                throw new ArgumentException("Mask size is invalid!", nameof(mask));
            }
        }

        protected override byte[] GetData()
        {
            // Payload: channel byte, time-zone byte, then the 432 mask bytes, 434 in total.
            var buffer = new byte[432 + 2];
            using (var stream = new MemoryStream(buffer))
            {
                stream.WriteByte(ChannelID);
                stream.WriteByte(Timezone);
                stream.Write(Mask, 0, Mask.Length);
            }
            return buffer;
        }
    }
}
