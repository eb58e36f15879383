/*
 * Requests one macro by id under the MACROS_GET code, sending the id as four bytes from
 * BitConverter.
 */
using System;

namespace TelreRex.Messaging
{
	internal sealed class GetMacrosCommand : BinaryCommand
	{
		public int MacrosID { get; }

		internal override BinaryCommands Command { get; } = BinaryCommands.MACROS_GET;

		public GetMacrosCommand(int macrosID)
		{
			MacrosID = macrosID;
		}

		protected override byte[] GetData()
		{
			return BitConverter.GetBytes(MacrosID);
		}
	}
}
