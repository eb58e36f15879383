// Stands in for Catel's Catel.MVVM.CommandManager. The code creates no named command, so a name that
// is run has none behind it, and that is reported.
using System;

namespace Catel.MVVM;

public class CommandManager : ICommandManager
{
    public void ExecuteCommand(string commandName)
        => throw new InvalidOperationException($"No command named '{commandName}' was created");
}
