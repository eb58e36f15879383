/*
 * Requests one macros by ID; the payload is the ID as four bytes in host byte order.
 */
using System;

namespace TelreRex
{
    public sealed class GetMacrosCommand : BinaryCommand
    {
        internal override BinaryCommands Command { get; } = BinaryCommands.MACROS_GET;

        public int MacrosID { get; }

        public GetMacrosCommand(int macrosID)
        {
            MacrosID = macrosID;
        }

        protected override byte[] GetData() => BitConverter.GetBytes(MacrosID);
    }
}
