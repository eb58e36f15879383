/*
 * Raises an event by number, sent as decimal text, so event 12 gives "12".
 */
namespace TelreRex
{
	public sealed class RaiseEventCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.RAISE_EVENT;
		public int EventID { get; }

		public RaiseEventCommand(int eventID)
		{
			EventID = eventID;
		}

		protected override string GetText()
		{
			return $"{EventID}";
		}
	}
}
