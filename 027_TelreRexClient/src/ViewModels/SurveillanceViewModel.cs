using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// The main window's view model, one for each monitor: it hosts the workspace of its monitor
/// (ClientCore's WorkspaceViewModel), the full-screen switch that the window's style follows, and
/// the analytics event opened over the workspace (a toast's click toggles it).
/// </summary>
public sealed class SurveillanceViewModel : ViewModelBase
{
    public static readonly PropertyData IsFullscreenProperty = RegisterProperty<SurveillanceViewModel, bool>(x => x.IsFullscreen);
    public static readonly PropertyData ExpandedEventProperty = RegisterProperty<SurveillanceViewModel, AnalyticsEventViewModel?>(x => x.ExpandedEvent);

    public SurveillanceViewModel(Workspace workspace, IViewModelFactory viewModelFactory)
    {
        ArgumentNullException.ThrowIfNull(workspace);
        ArgumentNullException.ThrowIfNull(viewModelFactory);

        Workspace = viewModelFactory.CreateViewModel<WorkspaceViewModel>(workspace);
        ToggleFullscreenCommand = new Command(() => IsFullscreen = !IsFullscreen);
        ToggleEventViewCommand = new Command<AnalyticsEventViewModel>(ToggleEventView);
    }

    public override string Title => Workspace.Name;

    public WorkspaceViewModel Workspace { get; }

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

    private void ToggleEventView(AnalyticsEventViewModel analyticsEvent)
    {
        ExpandedEvent = ReferenceEquals(ExpandedEvent, analyticsEvent) ? null : analyticsEvent;
    }
}
