/*
 * Base class for commands that take arguments. The explicit ICommandExecutor.Execute parses the
 * raw line, takes the first token as the command name and the rest as arguments, and checks the
 * argument count against NeededCommandArgsCount. Only when there are enough arguments does it call
 * the derived Execute. With too few, it writes an error and, where useful, the signature from the
 * class's matching ExternCommand attribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TelreRex.Client.Commands;

public abstract class CommandWithArgsExecutor : ICommandExecutor
{
    void ICommandExecutor.Execute(string command, TextWriter responseWriter)
    {
        var args = CommandLineParser.ParseArguments(command);

        if (args.Count < 1)
        {
            responseWriter.WriteLine("Error while parsing command args");
            return;
        }

        string commandName = args[0];
        List<string> commandArgs = args.Skip(1).ToList();

        if (commandArgs.Count < NeededCommandArgsCount)
        {
            responseWriter.WriteLine($"Invalid arguments count. Must be {NeededCommandArgsCount}, but invoked with {commandArgs.Count}.");
            var cmdSignature = FindCommandSignature(commandName);
            // The signature defaults to the bare command name, so it is printed only when an
            // attribute gave a longer form. For example, "write" with no argument gives "Must be
            // 1, but invoked with 0" and then "Command signature is: write [message]".
            if (!string.IsNullOrWhiteSpace(cmdSignature) && !StrEquals(commandName, cmdSignature))
            {
                responseWriter.WriteLine("Command signature is: " + cmdSignature);
            }
            return;
        }

        Execute(commandName, commandArgs, responseWriter);
    }

    private string? FindCommandSignature(string commandName)
    {
        return GetType().GetCustomAttributes<ExternCommandAttribute>().FirstOrDefault(attribute => StrEquals(attribute.CommandName, commandName))?.CommandSignature;
    }

    private static bool StrEquals(string s1, string s2) => string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);
    
    protected abstract void Execute(string commandName, IReadOnlyList<string> commandArgs, TextWriter textWriter);
    protected virtual int NeededCommandArgsCount => 0;
}
