/*
 * Hot-exchange command for a hard disk with an eight-byte payload.
 */
using System;

namespace TelreRex
{
    public sealed class HddHotExchangeCommand : BinaryCommand
    {
        internal override BinaryCommands Command { get; } = BinaryCommands.HDDHOTEXCHANGE;

        public int HddID { get; }
        public int ExchangeCommand { get; }

        public HddHotExchangeCommand(int hddID, int exchangeCommand)
        {
            HddID = hddID;
            ExchangeCommand = exchangeCommand;
        }

        protected override byte[] GetData()
        {
            // Layout: bytes 0–3 hold HddID and bytes 4–7 hold ExchangeCommand, each in host byte
            // order; for example, HddID 2 on a little-endian machine gives 02 00 00 00.
            var buffer = new byte[8];
            BitConverter.GetBytes(HddID).CopyTo(buffer, 0);
            BitConverter.GetBytes(ExchangeCommand).CopyTo(buffer, 4);
            return buffer;
        }
    }
}
