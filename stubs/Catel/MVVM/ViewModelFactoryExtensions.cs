// Stands in for Catel's Catel.MVVM.ViewModelFactoryExtensions.
namespace Catel.MVVM;

public static class ViewModelFactoryExtensions
{
    public static TViewModel CreateViewModel<TViewModel>(this IViewModelFactory viewModelFactory, object dataContext = null, object tag = null)
        where TViewModel : IViewModel
        => (TViewModel)viewModelFactory.CreateViewModel(typeof(TViewModel), dataContext, tag);
}
