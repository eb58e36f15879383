/*
 * SetCommand for "timegap", so 30 is sent as timegap=30.
 */
namespace TelreRex
{
	public class SetTimegapCommand : SetCommand
	{
		public SetTimegapCommand(int timegap) : base("timegap", $"{timegap}")
		{
		
		}
	}
}
