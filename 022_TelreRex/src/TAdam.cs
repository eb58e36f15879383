/*
 * Decodes the state bytes of an ADAM-4050 controller into 8 output and 7 input flags, raising
 * StateChanged after every decode, whether the controller is lost or not.
 */
using System;

namespace TelreRex
{
    internal class TAdam : THWController
    {
        public int StateHash { get; private set; }
        public const int Inputs = 7;
        public const int Outputs = 8;
        readonly bool[] Out = new bool[Outputs];
        readonly bool[] In = new bool[Inputs];

        public TAdam(byte addr)
            : base(addr)
        {
            Type = EHWType.Adam;
            Model = "ADAM-4050";
        }
        /// <summary> 0 based, 0..7 </summary>
        public bool GetOut(int pin)
        {
            // False whenever the controller is lost or pin is past the end; a negative pin on a
            // live controller throws.
            return !isLost && pin < Outputs && Out[pin];
        }

        /// <summary> 0 based, 0..6 </summary>
        public bool GetIn(int pin)
        {
            return !isLost && pin < Inputs && In[pin];
        }

        public override void DecodeState(byte[] buf)
        {
            base.DecodeState(buf);

            if (isLost)
            {
                OnStateChanged();
                return;
            }

            int indx, indbit;

            byte B = buf[1];
            indbit = 7;
            // Bit n of buf[1] is written to Out[n], walking from bit 7 down; for example 0x81 sets
            // outputs 0 and 7.
            for (indx = 0; indx < Outputs; indx++)
            {
                if ((B & (1 << indbit)) > 0) Out[indbit] = true;
                else Out[indbit] = false;
                indbit--;
            }

            // buf[2] supplies the inputs the same way, from bit 6 down to bit 0; bit 7 is ignored.
            B = buf[2];
            indbit = 6;
            for (indx = 0; indx < Inputs; indx++)
            {
                if ((B & (1 << indbit)) > 0) In[indbit] = true;
                else In[indbit] = false;
                indbit--;
            }

            // Packs the address and the first three bytes into one int, so the hash changes when
            // any of them does; byte order follows BitConverter.IsLittleEndian.
            StateHash = BitConverter.ToInt32(new[] { Addr, buf[0], buf[1], buf[2] }, 0);

            OnStateChanged();
        }
    }
}
