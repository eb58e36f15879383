/*
 * SUBSCRIBE base: each subclass returns a numeric code, which is sent as decimal text.
 */
namespace TelreRex
{
	public abstract class SubscribeCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.SUBSCRIBE;
		protected abstract int GetSubscribeCode();

		protected override string GetText()
		{
			return GetSubscribeCode().ToString();
		}
	}
}
