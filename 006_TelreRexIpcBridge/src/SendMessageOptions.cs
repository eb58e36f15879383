/*
 * Options for the hidden send_message verb: the pipe server, local "." by default, and the
 * required message text.
 */
using CommandLine;

namespace TelreRex.IpcBridge;

[Verb("send_message", HelpText = "Send message", Hidden = true)]
public class SendMessageOptions
{
    [Option("remote", Default = ".", HelpText = "Remote address or name")]
    public string ServerName { get; set; } = ".";

    [Option('t', "text", Required = true, HelpText = "Message to send")]
    public string MessageText { get; set; } = string.Empty;
}
