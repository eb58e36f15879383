/*
 * Ends the log subscription with the fixed code 500.
 */
namespace TelreRex
{
	public class UnsubscribeLogCommand : UnsubscribeCommand
	{
		private const int LogID = 500;
		protected override int GetUnsubscribeCode()
		{
			return LogID;
		}
	}
}
