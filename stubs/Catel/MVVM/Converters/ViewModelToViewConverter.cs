// Stands in for Catel's Catel.MVVM.Converters.ViewModelToViewConverter: shows a view model through the
// view that the view locator finds for it, with the view model as the view's data context.
using System;
using Catel.IoC;

namespace Catel.MVVM.Converters;

public class ViewModelToViewConverter : ValueConverterBase<IViewModel>
{
    protected override object Convert(IViewModel value, Type targetType, object parameter)
    {
        if (value is null)
        {
            return null;
        }

        var viewLocator = (IViewLocator)ServiceLocator.Default.ResolveType(typeof(IViewLocator));
        return ViewHelper.ConstructViewWithViewModel(viewLocator.ResolveView(value.GetType()), value);
    }
}
