// Stands in for Catel's Catel.MVVM.ViewModelFactory.
using System;
using Catel.IoC;

namespace Catel.MVVM;

public class ViewModelFactory : IViewModelFactory
{
    private readonly ITypeFactory _typeFactory;

    public ViewModelFactory(ITypeFactory typeFactory) => _typeFactory = typeFactory;

    /// <summary>
    /// A constructor that takes the data context first is preferred; without a data context, or
    /// when none takes it, the services alone fill the constructor.
    /// </summary>
    public IViewModel CreateViewModel(Type viewModelType, object dataContext, object tag = null)
    {
        if (dataContext != null)
        {
            try
            {
                return (IViewModel)_typeFactory.CreateInstanceWithParametersAndAutoCompletion(viewModelType, dataContext);
            }
            catch (InvalidOperationException)
            {
            }
        }

        return (IViewModel)_typeFactory.CreateInstance(viewModelType);
    }
}
