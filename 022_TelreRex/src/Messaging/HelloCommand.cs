/*
 * Sends a HELLO string command with the fixed text servers, whatever the protocol version.
 */
namespace TelreRex.Messaging
{
    internal sealed class HelloCommand : StringCommand
    {
        internal override StringCommands Command { get; } = StringCommands.HELLO;

        protected override string GetText(int protocolVersion) => "servers";
    }
}
