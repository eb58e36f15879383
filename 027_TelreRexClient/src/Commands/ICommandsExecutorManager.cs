/*
 * Exposes the known command attributes and accepts each incoming command line with a writer for
 * output, returning a boolean result.
 */
namespace TelreRex.Client.Commands;

public interface ICommandsExecutorManager
{
    IReadOnlyList<ExternCommandAttribute> KnownCommands { get; }
    bool OnNewCommand(string command, TextWriter textWriter);
}
