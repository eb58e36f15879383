// Stands in for Catel's Catel.MVVM.IAuthenticationProvider: when registered, every command asks it
// whether it may run.
namespace Catel.MVVM;

public interface IAuthenticationProvider
{
    bool CanCommandBeExecuted(ICatelCommand command, object commandParameter);
}
