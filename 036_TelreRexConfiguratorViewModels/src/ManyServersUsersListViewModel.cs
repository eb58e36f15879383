using Catel.MVVM;
using TelreRex.Configurator.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The users that several servers share, added, edited and removed on all of them at once. The
/// merged list is made for this page and disposed when it closes.
/// </summary>
public class ManyServersUsersListViewModel(ManyServersUsersListDescriptor descriptor, IViewModelFactory viewModelFactory, IDialogService dialogService)
    : VideoServerUsersListViewModel((descriptor ?? throw new ArgumentNullException(nameof(descriptor))).GetUsersManagement(), descriptor.IsRootHasDefaultPassword, viewModelFactory, dialogService)
{
    protected override Task CloseAsync()
    {
        UsersManagement.Dispose();
        return base.CloseAsync();
    }
}
