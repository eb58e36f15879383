// Stands in for Catel's Catel.MVVM.IRelationalViewModel: a view model that holds child view models,
// whose validation errors count as its own.
namespace Catel.MVVM;

public interface IRelationalViewModel : IViewModel
{
    void RegisterChildViewModel(IViewModel child);

    void UnregisterChildViewModel(IViewModel child);
}
