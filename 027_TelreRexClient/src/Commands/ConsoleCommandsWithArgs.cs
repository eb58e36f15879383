/*
 * Handles "write", which writes its first argument to the console page currently shown, at
 * Information level.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.Logging;
using TelreRex.ConsoleWindow;

namespace TelreRex.Client.Commands;


[ExternCommand("write", CommandSignature = "write [message]", Description = "write message to current page")]
public class ConsoleCommandsWithArgs : CommandWithArgsExecutor
{
    protected override int NeededCommandArgsCount => 1;

    private IConsole Console { get; }

    public ConsoleCommandsWithArgs(IConsole console)
    {
        Console = console;
    }

    protected override void Execute(string commandName, IReadOnlyList<string> commandArgs, TextWriter textWriter)
    {
        // The base class guarantees at least one argument here; any further arguments are ignored.
        Console.Write(commandArgs[0], LogLevel.Information, Console.ShowedSource);
    }

}
