/*
 * A GetCommand with the setting name fixed to "time".
 */
namespace TelreRex
{
	public class GetTimeCommand : GetCommand
	{
		public GetTimeCommand() : base("time")
		{
		}
	}
}
