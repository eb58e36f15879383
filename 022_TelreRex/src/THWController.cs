/*
 * Base for hardware controllers identified by a byte address; it holds model and type and raises
 * StateChanged once a subclass has decoded new state.
 */
using System;

namespace TelreRex
{
    internal class THWController
    {
        public byte Addr;
        public event EventHandler StateChanged;
        public string Model;
        public bool isLost = true;
        public EHWType Type;

        public THWController(byte addr)
        {
            Addr = addr;
        }

        protected void OnStateChanged()
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        public virtual void DecodeState(byte[] Buf)
        {
            byte result = Buf[0];

            // A zero first byte marks the controller as lost; it starts out lost until the first
            // decode.
            isLost = result == 0;
        }
    }
}
