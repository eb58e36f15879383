/*
 * Command carrying only the macros ID as four bytes in host byte order, sent under the MACROS_SET
 * code.
 */
using System;
using TelreRex.Utils;

namespace TelreRex
{
    public sealed class DeleteMacrosCommand : BinaryCommand
    {
        internal override BinaryCommands Command { get; } = BinaryCommands.MACROS_SET;

        public int MacrosID { get; }

        public DeleteMacrosCommand(int macrosID)
        {
            MacrosID = macrosID;
        }

        protected override byte[] GetData() => BitConverter.GetBytes(MacrosID);
    }
}
