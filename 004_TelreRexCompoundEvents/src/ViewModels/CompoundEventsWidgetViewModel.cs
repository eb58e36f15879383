using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.CompoundEvents.ViewModels;

/// <summary>
/// The compound-events widget: the feed of the widget's channels and conditions, whose events the
/// widget lets through (CompoundEventsWidget.CanAddEvent); its settings while the dashboard is in
/// edit mode.
/// </summary>
public class CompoundEventsWidgetViewModel : WidgetViewModelBase<CompoundEventsWidget>
{
    public static readonly PropertyData CurrentViewModelProperty = RegisterProperty(nameof(CurrentViewModel), typeof(IViewModel));

    public IViewModel CurrentViewModel
    {
        get => GetValue<IViewModel>(CurrentViewModelProperty);
        private set => SetValue(CurrentViewModelProperty, value);
    }

    private IEventFeed EventFeed { get; }

    private IViewModelFactory ViewModelFactory { get; }

    public CompoundEventsWidgetViewModel(CompoundEventsWidget widget, IEventFeed eventFeed, IViewModelFactory viewModelFactory) : base(widget)
    {
        EventFeed = eventFeed ?? throw new ArgumentNullException(nameof(eventFeed));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
    }

    protected override Task InitializeAsync()
    {
        EventFeed.Initialize(Widget);
        ShowRealtime();
        return base.InitializeAsync();
    }

    private void ShowRealtime()
    {
        CurrentViewModel = ViewModelFactory.CreateViewModel<EventFeedViewModel>(EventFeed);
    }

    private void ShowSettings()
    {
        CurrentViewModel = ViewModelFactory.CreateViewModel<CompoundEventsSettingsViewModel>(EventFeed);
    }

    protected override Task CloseAsync()
    {
        CurrentViewModel = null;
        EventFeed.Dispose();
        return base.CloseAsync();
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.PropertyName == nameof(IsInEditMode))
        {
            if (IsInEditMode)
                ShowSettings();
            else
                ShowRealtime();
        }
    }
}
