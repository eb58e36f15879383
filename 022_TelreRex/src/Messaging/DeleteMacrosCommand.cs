/*
 * Binary command whose payload is the macro id as four bytes from BitConverter, sent under the
 * MACROS_SET code.
 */
using System;

namespace TelreRex.Messaging
{
	internal sealed class DeleteMacrosCommand : BinaryCommand
	{
		public int MacrosID { get; }

		internal override BinaryCommands Command { get; } = BinaryCommands.MACROS_SET;

		public DeleteMacrosCommand(int macrosID)
		{
			MacrosID = macrosID;
		}

		protected override byte[] GetData()
		{
			return BitConverter.GetBytes(MacrosID);
		}
	}
}
