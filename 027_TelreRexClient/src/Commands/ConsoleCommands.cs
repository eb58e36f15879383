/*
 * Clears the current console page for "clear" and all console pages for "clear_all".
 */
using System.IO;
using TelreRex.ConsoleWindow;

namespace TelreRex.Client.Commands;

[ExternCommand("clear", Description = "clear current console page")]
[ExternCommand("clear_all", Description = "clear all console pages")]
public class ConsoleCommands : ICommandExecutor
{
    private IConsole Console { get; }

    public ConsoleCommands(IConsole console)
    {
        Console = console;
    }

    public void Execute(string command, TextWriter responseWriter)
    {
        // The whole line is compared exactly and case-sensitively, so any text after the name
        // matches neither branch and nothing happens.
        if (command == "clear")
        {
            Console.ClearCurrent();
        }
        if (command == "clear_all")
        {
            Console.ClearAll();
        }
    }
}
