/*
 * Widget host that swaps its content between the live event view model and the settings view
 * model, both created by the factory over one shared feed. InitializeAsync first initializes the
 * feed with the widget and then shows the live view. Entering edit mode shows the settings, and
 * leaving it shows the live view again. On close it starts closing the current child, clears it
 * and disposes the feed.
 */
using System;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventHandling.ViewModels;

public class EventHandlingWidgetViewModel : WidgetViewModelBase<EventHandlingWidget>
{
    public static readonly PropertyData CurrentViewModelProperty =
        RegisterProperty<EventHandlingWidgetViewModel, IViewModel>(x => x.CurrentViewModel);

    public EventHandlingWidgetViewModel(EventHandlingWidget widget, IEventHandlingFeed eventFeed,
        IViewModelFactory viewModelFactory) : base(widget)
    {
        EventFeed = eventFeed ?? throw new ArgumentNullException(nameof(eventFeed));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
    }

    public IEventHandlingFeed EventFeed { get; }
    public IViewModelFactory ViewModelFactory { get; }

    public IViewModel CurrentViewModel
    {
        get => GetValue<IViewModel>(CurrentViewModelProperty);
        private set => SetValue(CurrentViewModelProperty, value);
    }

    public override bool CanEdit => true;

    /// <summary>
    /// The feed must be initialized before the live view is created, because that view model's
    /// constructor reads the feed's error list and event collections.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        await EventFeed.InitializeAsync(Widget);
        ShowRealtime();

        await base.InitializeAsync();
    }

    void ShowRealtime()
    {
        CurrentViewModel = ViewModelFactory.CreateViewModel<EventHandlingViewModel>(EventFeed);
    }

    void ShowSettings()
    {
        CurrentViewModel = ViewModelFactory.CreateViewModel<EventHandlingSettingsViewModel>(EventFeed);
    }

    /// <summary>
    /// Each change of IsInEditMode replaces CurrentViewModel with a newly created view model,
    /// either the settings view or the live view.
    /// </summary>
    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.PropertyName == nameof(IsInEditMode))
        {
            if (IsInEditMode)
            {
                ShowSettings();
            }
            else
            {
                ShowRealtime();
            }
        }
    }

    protected override Task CloseAsync()
    {
        // The child's close is started without being awaited, and the feed is disposed right
        // after.
        _ = CurrentViewModel.CloseViewModelAsync(false);
        CurrentViewModel = null;

        EventFeed.Dispose();

        return base.CloseAsync();
    }
}
