// Stands in for Catel's Catel.MVVM.ViewModelCommandManager: raises CanExecuteChanged of every command
// that a view model exposes as a property.
using System.Linq;
using System.Reflection;

namespace Catel.MVVM;

public class ViewModelCommandManager : IViewModelCommandManager
{
    private readonly IViewModel _viewModel;
    private readonly PropertyInfo[] _commandProperties;

    public ViewModelCommandManager(IViewModel viewModel)
    {
        _viewModel = viewModel;
        _commandProperties = viewModel.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(p => typeof(ICatelCommand).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0)
            .ToArray();
    }

    public void InvalidateCommands(bool force = false)
    {
        foreach (var property in _commandProperties)
        {
            (property.GetValue(_viewModel) as ICatelCommand)?.RaiseCanExecuteChanged();
        }
    }
}
