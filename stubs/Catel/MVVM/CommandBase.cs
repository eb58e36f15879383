// Stands in for Catel's Catel.MVVM command base: CanExecute asks the delegate and the registered
// IAuthenticationProvider; CanExecuteChanged is raised on the application's dispatcher.
using System;
using System.Windows;
using Catel.IoC;

namespace Catel.MVVM;

public abstract class CommandBase : ICatelCommand
{
    protected CommandBase(object tag) => Tag = tag;

    public event EventHandler CanExecuteChanged;

    public object Tag { get; }

    public bool CanExecute() => CanExecute(null);

    public bool CanExecute(object parameter)
    {
        var locator = ServiceLocator.Default;
        if (locator.IsTypeRegistered(typeof(IAuthenticationProvider))
            && !((IAuthenticationProvider)locator.ResolveType(typeof(IAuthenticationProvider))).CanCommandBeExecuted(this, parameter))
        {
            return false;
        }

        return CanExecuteCore(parameter);
    }

    public void Execute(object parameter)
    {
        if (CanExecute(parameter))
        {
            ExecuteCore(parameter);
        }
    }

    protected abstract bool CanExecuteCore(object parameter);

    protected abstract void ExecuteCore(object parameter);

    /// <summary>
    /// Without handlers there is nothing to raise, and no dispatcher (nor WPF) is asked for.
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        if (CanExecuteChanged != null)
        {
            RaiseOnDispatcher();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void RaiseOnDispatcher()
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher == null || dispatcher.CheckAccess())
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            dispatcher.BeginInvoke(new Action(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty)));
        }
    }

    /// <summary>
    /// A typed command parameter: null or a value of another type becomes default(T).
    /// </summary>
    protected static T ToParameter<T>(object parameter) => parameter is T value ? value : default;
}
