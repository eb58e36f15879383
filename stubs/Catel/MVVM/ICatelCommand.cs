// Stands in for Catel's Catel.MVVM.ICatelCommand: a command with a tag that the authentication provider
// reads.
using System.Windows.Input;

namespace Catel.MVVM;

public interface ICatelCommand : ICommand
{
    object Tag { get; }

    void RaiseCanExecuteChanged();
}
