/*
 * Once the model is set, opens the server management page inside the navigation view and keeps
 * that page's view model as a child of this one.
 */
using ConfigGUI.Model.Data;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;

namespace ConfigGUI.ViewModel;

public class NavigationViewViewModel : ViewModelFullBase<NavigationView, DataModel>
{
    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();

        var manageServers = NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(Model, View, null, this);
        ChildViewModels.Add(manageServers);
    }
}
