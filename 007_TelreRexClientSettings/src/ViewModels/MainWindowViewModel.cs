/*
 * Holds the main window's fixed title and the authorization service for the view to bind to; both
 * constructor dependencies are required, and a null one throws ArgumentNullException.
 */
using TelreRex.ClientSettings.Services;

using Catel.Data;
using Catel.MVVM;

#nullable enable

namespace TelreRex.ClientSettings.ViewModels;

internal class MainWindowViewModel : ViewModelBase
{
    public string ApplicationName { get; } = "Общие настройки Domination Client";

    public IAuthorizationService AuthorizationService { get; }

    private IViewModelFactory ViewModelFactory { get; }

    public MainWindowViewModel(
        IAuthorizationService authorizationService,
        IViewModelFactory viewModelFactory)
    {
        AuthorizationService = authorizationService 
            ?? throw new ArgumentNullException(nameof(authorizationService));

        ViewModelFactory = viewModelFactory 
            ?? throw new ArgumentNullException(nameof(viewModelFactory));
    }
}
