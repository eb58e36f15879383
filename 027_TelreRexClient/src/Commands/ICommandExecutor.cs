/*
 * Contract for running one command string and writing its response to the given writer.
 */
namespace TelreRex.Client.Commands;

public interface ICommandExecutor
{
    void Execute(string command, TextWriter responseWriter);
}
