/*
 * Text command that raises an event by number and sends only the id's text, so event 7 is sent as
 * 7.
 */
using JetBrains.Annotations;

namespace TelreRex.Messaging
{
	internal sealed class RaiseEventCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.RAISE_EVENT;

		public int EventID
		{
			get;
			
		}

		public RaiseEventCommand(int eventID)
		{
			EventID = eventID;
		}

		protected override string GetText(int protocolVersion)
		{
			return $"{EventID}";
		}
	}
}
