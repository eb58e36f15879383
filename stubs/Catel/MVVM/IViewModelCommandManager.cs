// Stands in for Catel's Catel.MVVM.IViewModelCommandManager: re-evaluates the commands of a view model.
namespace Catel.MVVM;

public interface IViewModelCommandManager
{
    void InvalidateCommands(bool force = false);
}
