/*
 * UNSUBSCRIBE base: each subclass returns a numeric code, which is sent as decimal text.
 */
namespace TelreRex
{
	public abstract class UnsubscribeCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.UNSUBSCRIBE;
		protected abstract int GetUnsubscribeCode();

		protected override string GetText()
		{
			return GetUnsubscribeCode().ToString();
		}
	}
}
