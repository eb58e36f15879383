/*
 * Subscribes to settings with the fixed code 100.
 */
namespace TelreRex
{
	public class SubscribeSettingsCommand : SubscribeCommand
	{
		private const int SettingsID = 100;
		protected override int GetSubscribeCode()
		{
			return SettingsID;
		}
	}
}
