/*
 * Maps command names to executor types in the Catel service locator and dispatches incoming text
 * lines to them. RegisterCommands must run before OnNewCommand can find anything. OnNewCommand
 * resolves an executor by the line's first space-separated word and hands it the whole trimmed
 * line. KnownCommands lists every attribute that was registered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Catel.IoC;
using Microsoft.Extensions.Logging;
using TelreRex.Logging;

namespace TelreRex.Client.Commands;

internal class CommandsExecutorManager : ICommandsExecutorManager
{
    public CommandsExecutorManager(ILogger appLogger)
    {
        AppLogger = appLogger ?? throw new ArgumentNullException(nameof(appLogger));
    }

    public IReadOnlyList<ExternCommandAttribute> KnownCommands => _knownCommands;

    public void RegisterCommands(IServiceLocator serviceLocator)
    {
        IEnumerable<Type> commandsExecutors = AssemblyHelper.GetAllImplementingInterface<ICommandExecutor>();

        int commandsCount = 0;
        foreach (Type commandExecutor in commandsExecutors)
        {
            try
            {
                var attributes = commandExecutor.GetCustomAttributes<ExternCommandAttribute>().ToList();
                // A type with no ExternCommand attribute is logged and skipped. An exception for
                // one type is logged, and the scan goes on with the next type.
                if (attributes.Count < 1)
                {
                    AppLogger.Error($"attribute on command executor {commandExecutor} not set");
                    continue;
                }

                // There is one named transient registration per attribute. A class declaring three
                // commands is therefore registered three times, appears three times in
                // KnownCommands and adds three to the logged count.
                foreach (var attribute in attributes)
                {
                    serviceLocator.RegisterType(typeof(ICommandExecutor), commandExecutor, attribute.CommandName,
                        RegistrationType.Transient, true);
                    _knownCommands.Add(attribute);
                    commandsCount++;
                }
            }
            catch (Exception err)
            {
                AppLogger.Error(err, $"registering command {commandExecutor}");
            }
        }
        AppLogger.Info($"registered {commandsCount} commands");
    }

    public bool OnNewCommand(string command, TextWriter output)
    {
        if (string.IsNullOrWhiteSpace(command))
            return false;

        command = command.Trim();
        // The trimmed line is echoed first, so the output shows the command before any response or
        // error.
        output.WriteLine(command);
        string[] commandArgs = command.Split(' ');
        if (commandArgs.Length < 1)
            return false;

        string commandName = commandArgs[0];

        var dependencyResolver = this.GetDependencyResolver();
        
        ICommandExecutor? commandExecutor = null;
        try
        {
            // A name with no registration ends in the silent catch, and other resolve failures are
            // logged. Both leave the executor null, which writes "Unknown command" and returns
            // false.
            commandExecutor = dependencyResolver.Resolve<ICommandExecutor>(commandName);
        }
        catch (TypeNotRegisteredException) {}
        catch (Exception err)
        {
            AppLogger.Error(err, "error while get command executor");
        }

        if (commandExecutor is null)
        {
            output.WriteLine("Unknown command. Use -help for show all available commands.");
            return false;
        }

        try
        {
            commandExecutor.Execute(command, output);
            return true;
        }
        catch (Exception err)
        {
            output.WriteLine($"Error while executing command:\r\n{err}");
            return false;
        }
    }

    private ILogger AppLogger { get; }

    private readonly List<ExternCommandAttribute> _knownCommands = new();
}
