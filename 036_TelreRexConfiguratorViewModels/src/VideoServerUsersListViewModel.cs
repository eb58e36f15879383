using Catel.MVVM;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The users of a video server: added, edited and removed through dialogs on the page's dialog host.
/// </summary>
public class VideoServerUsersListViewModel : ViewModelBase
{
    private readonly IViewModelFactory _viewModelFactory;
    private readonly IDialogService _dialogService;
    private readonly CancellationTokenSource _lifetime = new();

    public string DialogHostId => "VideoServerUsersListDialogHostId";

    public IUsersManagement UsersManagement { get; }

    public bool IsRootHasDefaultPassword { get; }

    public TaskCommand AddUserCommand { get; }

    public TaskCommand<IUserDescriptor> EditUserCommand { get; }

    public TaskCommand<IUserDescriptor> RemoveUserCommand { get; }

    public VideoServerUsersListViewModel(VideoServerUsersListDescriptor descriptor, IViewModelFactory viewModelFactory, IDialogService dialogService)
        : this((descriptor ?? throw new ArgumentNullException(nameof(descriptor))).GetUsersManagement(), descriptor.IsRootHasDefaultPassword, viewModelFactory, dialogService)
    {
    }

    /// <summary>
    /// The users of one server, or of several servers at once.
    /// </summary>
    protected VideoServerUsersListViewModel(IUsersManagement usersManagement, bool isRootHasDefaultPassword, IViewModelFactory viewModelFactory, IDialogService dialogService)
    {
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        UsersManagement = usersManagement;
        IsRootHasDefaultPassword = isRootHasDefaultPassword;
        AddUserCommand = new TaskCommand(ExecuteAddUserAsync);
        EditUserCommand = new TaskCommand<IUserDescriptor>(ExecuteEditUserAsync, user => user is { IsEmbeddedUser: false });
        RemoveUserCommand = new TaskCommand<IUserDescriptor>(ExecuteRemoveUserAsync, user => user is { IsEmbeddedUser: false, IsRoot: false });
    }

    /// <summary>
    /// The users list of one server is the server's, kept for its connection: it stays undisposed.
    /// </summary>
    protected override Task CloseAsync()
    {
        _lifetime.Cancel();
        return base.CloseAsync();
    }

    private async Task ExecuteAddUserAsync()
    {
        var dialog = _viewModelFactory.CreateViewModel<AddUserDialogViewModel>(UsersManagement.MaxUserAccessLevel);
        if (await _dialogService.ShowDialogAsync(dialog, DialogHostId, _lifetime.Token) is true)
            UsersManagement.AddUser(new NewUserSettings { Name = dialog.Name.Trim(), Password = dialog.Password ?? string.Empty, AccessLevel = dialog.AccessLevel });
    }

    private async Task ExecuteEditUserAsync(IUserDescriptor user)
    {
        var dialog = _viewModelFactory.CreateViewModel<EditUserDialogViewModel>(user.GetUserSettings());
        await _dialogService.ShowDialogAsync(dialog, DialogHostId, _lifetime.Token);
    }

    private async Task ExecuteRemoveUserAsync(IUserDescriptor user)
    {
        var dialog = _viewModelFactory.CreateViewModel<YesNoDialogViewModel>($"{user.Name}: {Localization.RemoveUserQuestion}");
        if (await _dialogService.ShowDialogAsync(dialog, DialogHostId, _lifetime.Token) is true)
            await user.RemoveUserAsync(_lifetime.Token);
    }
}
