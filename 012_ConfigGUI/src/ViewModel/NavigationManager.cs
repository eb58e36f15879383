using System.Windows;
using System.Windows.Controls;
using TelreRex.Analytics.SDK.Http;

using ConfigGUI.ViewModel.Base;

namespace ConfigGUI.ViewModel;

/// <summary>
/// Shows a view with its view model in a container. The view model is made with the server's HTTP
/// service where it takes one, else with no arguments.
/// </summary>
public static class NavigationManager
{
    public static TViewModel NavigateTo<TView, TViewModel, TModel>(
        TModel model,
        ContentControl container,
        AnalyticServiceHttp? httpService = null,
        ViewModelBase? navigatedBy = null)
        where TView : FrameworkElement, new()
        where TViewModel : ViewModelFullBase<TView, TModel>
    {
        var constructor = typeof(TViewModel).GetConstructor([typeof(AnalyticServiceHttp)]);
        var viewModel = constructor != null
            ? (TViewModel)constructor.Invoke([httpService])
            : Activator.CreateInstance<TViewModel>();

        var view = new TView();
        viewModel.ViewContainer = container;
        container.Content = view;
        viewModel.Initialize(view, model);
        return viewModel;
    }
}
