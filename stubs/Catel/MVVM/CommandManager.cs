// Stands in for Catel's Catel.MVVM.CommandManager: application-wide commands by name. A command is
// created once, actions are registered to it, and running it runs them; a name that was never
// created is reported.
using System;
using System.Collections.Generic;

namespace Catel.MVVM;

public class CommandManager : ICommandManager
{
    private readonly Dictionary<string, List<Action>> _commands = new();

    public void CreateCommand(string commandName)
    {
        if (_commands.ContainsKey(commandName))
            throw new InvalidOperationException($"Command '{commandName}' is already created");

        _commands[commandName] = new List<Action>();
    }

    public void RegisterAction(string commandName, Action action)
    {
        if (!_commands.TryGetValue(commandName, out var actions))
            throw new InvalidOperationException($"No command named '{commandName}' was created");

        actions.Add(action);
    }

    public void ExecuteCommand(string commandName)
    {
        if (!_commands.TryGetValue(commandName, out var actions))
            throw new InvalidOperationException($"No command named '{commandName}' was created");

        foreach (var action in actions.ToArray())
            action();
    }
}
