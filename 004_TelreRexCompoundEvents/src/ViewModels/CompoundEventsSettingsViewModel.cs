using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using TelreRex.EventFeedCore.ViewModels;

namespace TelreRex.CompoundEvents.ViewModels;

/// <summary>
/// The compound-events widget's settings (CompoundEventsSettingsView): the compound conditions of
/// the analytics servers, of which the chosen ones feed the widget, its schedule and event count.
/// </summary>
public class CompoundEventsSettingsViewModel : ConditionSettingsViewModel
{
    public CompoundEventsSettingsViewModel(IEventFeed eventFeed, IViewModelFactory viewModelFactory, IScheduleOptions scheduleOptions)
        : base(eventFeed, viewModelFactory, scheduleOptions)
    {
    }

    protected override async Task InitializeAsync()
    {
        if (RulesViewModel is null)
        {
            RulesViewModel = ViewModelFactory.CreateViewModel<CompoundEventsConditionsViewModel>();
            RulesViewModel.AddConditionToFeedCommand = AddConditionCommand;
            RulesViewModel.Conditions.CollectionChanged += ConditionsOnCollectionChanged;
            RulesViewModel.PropertyChanged += RulesViewModelOnPropertyChanged;
            await RulesViewModel.UpdateConditions();
        }

        UpdateConditionsNames();
        UpdateAnalyticsStatus();

        await base.InitializeAsync();
    }
}
