/*
 * Holds an optional byte state together with the time it was recorded.
 */
using System;

namespace TelreRex
{
    class ContactState
    {
        public byte? State;
        public DateTime Timestamp;
    }
}
