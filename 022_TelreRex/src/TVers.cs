/*
 * Decodes a 13-byte state buffer into 24 SVersShlafe entries plus battery, power and duty flags,
 * raising StateChanged after every decode.
 */
using System;

namespace TelreRex
{
    internal class TVers : THWController
    {
        public SVersShlafe[] VersShlafes { get; } = new SVersShlafe[24];
        public bool BatLow { get; private set; }
        public bool NoPower { get; private set; }
        public bool isDuty { get; private set; }

        public TVers(byte addr)
            : base(addr)
        {
            Model = "ВЭРС-ПК 24МС";
            Type = EHWType.Vers;
        }

        public override void DecodeState(byte[] Buf)
        {
            base.DecodeState(Buf);

            byte P0 = Buf[0];

            if (isLost)
            {
                OnStateChanged();
                return;
            }

            isDuty = (P0 & 0x20) != 0;
            // BatLow and NoPower are active-low: each is set when its bit is clear.
            BatLow = (P0 & 0x10) == 0;
            NoPower = (P0 & 0x40) == 0;

            for (int i = 0; i < 12; i++)
            {
                int SnaIndex, SIndex;
                byte nd;
                // Each of Buf[1] to Buf[12] holds two entries: the low nibble for the even index
                // and the high nibble for the odd one. Within a nibble, bits 0-1 are the state,
                // bit 2 is duty and a clear bit 3 means fire. For example 0x35 gives entry 2i
                // state 1 with duty and fire, and entry 2i+1 state 3 with fire and no duty.
                byte P = (byte) (Buf[i + 1] & 0x0F);
                nd = (byte) (Buf[i + 1] >> 4);

                SIndex = i * 2;
                SnaIndex = (i * 2) + 1;
                VersShlafes[SIndex].State = (EVersState) (byte) (P & 0x03);
                VersShlafes[SnaIndex].State = (EVersState) (byte) (nd & 0x03);
                VersShlafes[SIndex].IsFire = (P & 0x8) == 0;
                VersShlafes[SnaIndex].IsFire = (nd & 0x8) == 0;
                VersShlafes[SIndex].IsDuty = (P & 0x4) != 0;
                VersShlafes[SnaIndex].IsDuty = (nd & 0x4) != 0;
            }

            OnStateChanged();
        }
    }
}
