// Stands in for Catel's Catel.MVVM.ViewHelper.
using System;
using System.Windows;

namespace Catel.MVVM;

public static class ViewHelper
{
    /// <summary>
    /// Makes the view, with the view model as its data context.
    /// </summary>
    public static FrameworkElement ConstructViewWithViewModel(Type viewType, object dataContext)
    {
        var view = (FrameworkElement)Activator.CreateInstance(viewType
            ?? throw new ArgumentNullException(nameof(viewType), "No view belongs to this view model"));
        view.DataContext = dataContext;
        return view;
    }

    public static TView ConstructViewWithViewModel<TView>(Type viewType, object dataContext) where TView : FrameworkElement
        => (TView)ConstructViewWithViewModel(viewType, dataContext);
}
