// Stands in for Catel's Catel.MVVM.Command<TExecuteParameter, TCanExecuteParameter>, the base of Command.
namespace Catel.MVVM;

public abstract class Command<TExecuteParameter, TCanExecuteParameter> : CommandBase
{
    protected Command(object tag) : base(tag)
    {
    }
}
