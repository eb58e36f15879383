/*
 * Subscribes to the log with the fixed code 500.
 */
namespace TelreRex
{
	public class SubscribeLogCommand : SubscribeCommand
	{
		private const int LogID = 500;
		protected override int GetSubscribeCode()
		{
			return LogID;
		}
	}
}
