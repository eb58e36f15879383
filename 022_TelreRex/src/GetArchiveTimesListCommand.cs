/*
 * Requests the list of archive times for one day, which is sent as a day index.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
	public sealed class GetArchiveTimesListCommand : BinaryCommand
	{
		public DateTime Date { get; }

		internal override BinaryCommands Command { get; } = BinaryCommands.DAYLIST;

		public GetArchiveTimesListCommand(DateTime date)
		{
			Date = date;
		}

		[NotNull]
		protected override byte[] GetData()
		{
			// TimeConverter turns the date into an int, and BitConverter writes its four bytes in
			// the machine's byte order.
			byte[] dateData = BitConverter.GetBytes(TimeConverter.DateToDayIndex(Date));
			return dateData;
		}
	}
}
