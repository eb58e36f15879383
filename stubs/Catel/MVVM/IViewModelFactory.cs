// Stands in for Catel's Catel.MVVM.IViewModelFactory: makes view models by constructor injection, the
// data context going to the first constructor parameter that takes it.
using System;

namespace Catel.MVVM;

public interface IViewModelFactory
{
    IViewModel CreateViewModel(Type viewModelType, object dataContext, object tag = null);
}
