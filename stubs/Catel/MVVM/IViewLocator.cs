// Stands in for Catel's Catel.MVVM.IViewLocator: the view type of a view-model type.
using System;

namespace Catel.MVVM;

public interface IViewLocator
{
    Type ResolveView(Type viewModelType);
}
