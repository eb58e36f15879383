/*
 * Once its view exists, opens the navigation view in the window's content area with no HTTP
 * service and keeps it as a child view model.
 */
using ConfigGUI.Model.Data;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;

namespace ConfigGUI.ViewModel;

public sealed class MainWindowViewModel : ViewModelFullBase<MainWindow, DataModel>
{
    protected override void OnViewInitalized()
    {
        base.OnViewInitalized();
        Initialize();
    }

    private void Initialize()
    {
        var navigationView = NavigationManager.NavigateTo<NavigationView, NavigationViewViewModel, DataModel>(
            Model, 
            View.ContentArea,
            null,
            this);
        ChildViewModels.Add(navigationView);
    }
}
