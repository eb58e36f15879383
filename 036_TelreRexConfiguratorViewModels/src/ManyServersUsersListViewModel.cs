using Catel.MVVM;
using TelreRex.Configurator.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The users that several servers share, added, edited and removed on all of them at once.
/// </summary>
public class ManyServersUsersListViewModel(ManyServersUsersListDescriptor descriptor, IViewModelFactory viewModelFactory, IDialogService dialogService)
    : VideoServerUsersListViewModel((descriptor ?? throw new ArgumentNullException(nameof(descriptor))).GetUsersManagement(), descriptor.IsRootHasDefaultPassword, viewModelFactory, dialogService);
