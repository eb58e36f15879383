using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// The main window's view model, one for each monitor: it hosts the workspace of its monitor
/// (ClientCore's WorkspaceViewModel) with its editor, the global archive shown in place of the
/// workspace, the background tasks' list, the full-screen switch that the window's style follows,
/// and the analytics event opened over the workspace (a toast's click toggles it).
/// </summary>
public sealed class SurveillanceViewModel : ViewModelBase
{
    public static readonly PropertyData IsFullscreenProperty = RegisterProperty<SurveillanceViewModel, bool>(x => x.IsFullscreen);
    public static readonly PropertyData ExpandedEventProperty = RegisterProperty<SurveillanceViewModel, AnalyticsEventViewModel?>(x => x.ExpandedEvent);
    public static readonly PropertyData GlobalArchiveProperty = RegisterProperty<SurveillanceViewModel, GlobalArchiveViewModel?>(x => x.GlobalArchive);

    private readonly IViewModelFactory _viewModelFactory;

    public SurveillanceViewModel(Workspace workspace, IViewModelFactory viewModelFactory)
    {
        ArgumentNullException.ThrowIfNull(workspace);
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

        Workspace = viewModelFactory.CreateViewModel<WorkspaceViewModel>(workspace);
        BackgroundTasks = viewModelFactory.CreateViewModel<BackgroundTaskViewModel>();
        ToggleFullscreenCommand = new Command(() => IsFullscreen = !IsFullscreen);
        ToggleEventViewCommand = new Command<AnalyticsEventViewModel>(ToggleEventView);
        SwitchWorkspaceEditModeCommand = new Command(SwitchWorkspaceEditMode, tag: SecurityCommandsTags.EditWorkspaceCommandTag);
        SecurityCommandsTags.EditWorkspaceCommandTag.CanExecuteChanged += EditWorkspaceCommandTagOnCanExecuteChanged;
        SwitchGlobalArchiveCommand = new Command(SwitchGlobalArchive);
    }

    public override string Title => Workspace.Name;

    public WorkspaceViewModel Workspace { get; }

    /// <summary>
    /// The background tasks (snapshots, saved events, exports) of the session.
    /// </summary>
    public BackgroundTaskViewModel BackgroundTasks { get; }

    /// <summary>
    /// The global archive, shown in place of the workspace while it is set.
    /// </summary>
    public GlobalArchiveViewModel? GlobalArchive
    {
        get => GetValue<GlobalArchiveViewModel?>(GlobalArchiveProperty);
        private set => SetValue(GlobalArchiveProperty, value);
    }

    /// <summary>
    /// The window has no title bar and borders while this is set (bound to UseNoneWindowStyle).
    /// </summary>
    public bool IsFullscreen
    {
        get => GetValue<bool>(IsFullscreenProperty);
        set => SetValue(IsFullscreenProperty, value);
    }

    public AnalyticsEventViewModel? ExpandedEvent
    {
        get => GetValue<AnalyticsEventViewModel?>(ExpandedEventProperty);
        private set => SetValue(ExpandedEventProperty, value);
    }

    public Command ToggleFullscreenCommand { get; }

    /// <summary>
    /// Opens the event over the workspace, or closes it when it is the one open.
    /// </summary>
    public Command<AnalyticsEventViewModel> ToggleEventViewCommand { get; }

    /// <summary>
    /// Enters the workspace's edit mode (its editor shown while Workspace.EditViewModel is set), or
    /// leaves it.
    /// </summary>
    public Command SwitchWorkspaceEditModeCommand { get; }

    /// <summary>
    /// Opens the global archive in place of the workspace, or closes it and shows the workspace again.
    /// </summary>
    public Command SwitchGlobalArchiveCommand { get; }

    private void ToggleEventView(AnalyticsEventViewModel analyticsEvent)
    {
        ExpandedEvent = ReferenceEquals(ExpandedEvent, analyticsEvent) ? null : analyticsEvent;
    }

    private void SwitchWorkspaceEditMode()
    {
        if (Workspace.EditViewModel is not { } editor)
        {
            Workspace.EnterWorkspaceEditMode();
            return;
        }

        Workspace.ExitWorkspaceEditMode();
        editor.Destroy();
    }

    private void EditWorkspaceCommandTagOnCanExecuteChanged(object? sender, EventArgs e)
    {
        SwitchWorkspaceEditModeCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// The workspace's widgets are suspended while the archive hides them.
    /// </summary>
    private void SwitchGlobalArchive()
    {
        if (GlobalArchive is { } globalArchive)
        {
            GlobalArchive = null;
            globalArchive.Destroy();
        }
        else
        {
            GlobalArchive = _viewModelFactory.CreateViewModel<GlobalArchiveViewModel>();
        }

        Workspace.IsSuspended = GlobalArchive != null;
    }

    /// <summary>
    /// The window cancels its view model when it closes (MahAppsWindow): what it shows is closed then.
    /// </summary>
    protected override async Task<bool> CancelAsync()
    {
        SecurityCommandsTags.EditWorkspaceCommandTag.CanExecuteChanged -= EditWorkspaceCommandTagOnCanExecuteChanged;
        if (GlobalArchive is { } globalArchive)
            await globalArchive.CloseViewModelAsync(null);
        await BackgroundTasks.CloseViewModelAsync(null);
        await Workspace.CloseViewModelAsync(null);
        return true;
    }
}
