/*
 * Reads a channel ID, a Timezone byte and a 24-by-18 byte mask from a detector settings packet.
 */
using System;

namespace TelreRex
{
    internal class DetectorSettingsMessage : BinaryMessage
    {
        public byte ChannelID { get; }
        public byte Timezone { get; }
        public byte[,] Mask { get; }

        private const int DetectorMaskSize = 432; // 24 * 18 = 432
        public DetectorSettingsMessage(byte[] data) : base(data)
        {
            ChannelID = data[0];
            Timezone = data[1];
            Mask = new byte[24, 18];
            // Fills the mask row by row, so Mask[r, c] is data[2 + r*18 + c], and data must hold
            // at least 434 bytes.
            Buffer.BlockCopy(data, 2, Mask, 0, DetectorMaskSize);
        }
    }
}
