// Stands in for Catel's Catel.MVVM.ICommandManager: application commands run by name.
namespace Catel.MVVM;

public interface ICommandManager
{
    void ExecuteCommand(string commandName);
}
