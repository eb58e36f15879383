// Stands in for Catel's Catel.MVVM.ICommandManager: application commands run by name.
using System;

namespace Catel.MVVM;

public interface ICommandManager
{
    void CreateCommand(string commandName);

    void RegisterAction(string commandName, Action action);

    void ExecuteCommand(string commandName);
}
