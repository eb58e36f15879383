/*
 * Base view model for a settings panel that edits which analytics conditions an event feed uses.
 * It mirrors the feed's conditions, setup flag and maximum event count through Catel's model
 * mapping. Conditions come from a rules tree (RulesViewModel, assigned by derived classes) through
 * commands or drag and drop, and every add or remove goes to the event feed. Selection is kept in
 * step between the tree and the panel by a sync manager that both sides write to. The chosen
 * schedule is written back to the widget.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Catel.Data;
using Catel.IoC;
using Catel.Logging;
using Catel.MVVM;
using Catel.Threading;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed;
using TelreRex.EventFeed.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.EventFeedCore.ViewModels;

public abstract class ConditionSettingsViewModel : ViewModelBase, IDropTarget
{
    /// <summary>
    /// Takes selection from both sides, the tree through ChannelSelectedItem and the panel through
    /// PanelSelectedItem, and is built with the two Synchronize callbacks below.
    /// </summary>
    private readonly ConditionSelectionSyncManager _selectionSyncManager;

    /// <summary>
    /// Gets the IViewModelFactory.
    /// </summary>
    public IViewModelFactory ViewModelFactory { get; }

    /// <summary>
    /// Schedule options
    /// </summary>
    public IScheduleOptions ScheduleOptions { get; }

    /// <summary>
    /// Gets the Schedules.
    /// </summary>
    public ObservableCollection<Schedule> AvailableSchedules { get; }

    #region Model

    /// <summary>
    /// Event feed instance
    /// </summary>
    [Model(SupportIEditableObject = false)]
    protected IEventFeed EventFeed
    {
        get { return GetValue<IEventFeed>(EventFeedProperty); }
        set { SetValue(EventFeedProperty, value); }
    }

    /// <summary>
    /// Widget instance
    /// </summary>
    [Model(SupportIEditableObject = false)]
    protected IFeedWidget Widget
    {
        get { return GetValue<IFeedWidget>(WidgetProperty); }
        // Init-only: the widget is taken once from the event feed in the constructor.
        private init { SetValue(WidgetProperty, value); }
    }

    #endregion

    #region ModelToViewModel

    /// <summary>
    /// Analytics conditions
    /// </summary>
    [ViewModelToModel("EventFeed", nameof(EventFeed.AnalyticsConditions))]
    public ReadOnlyObservableCollection<TrackedAnalyticsCondition> Conditions
    {
        get { return GetValue<ReadOnlyObservableCollection<TrackedAnalyticsCondition>>(ConditionsProperty); }
    }

    /// <summary>
    /// These properties mirror the feed's properties through Catel's ViewModelToModel mapping;
    /// MaxEventCount also has a setter, so values written here go back to the feed.
    /// </summary>
    [ViewModelToModel("EventFeed", nameof(EventFeed.IsSetup))]
    public bool IsSetup
    {
        get { return GetValue<bool>(IsSetupProperty); }
    }

    [ViewModelToModel("EventFeed", nameof(EventFeed.MaxEventCount))]
    public int MaxEventCount
    {
        get { return GetValue<int>(MaxEventCountProperty); }
        set { SetValue(MaxEventCountProperty, value); }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Analytics rules
    /// </summary>
    public ConditionsViewModel RulesViewModel
    {
        get { return GetValue<ConditionsViewModel>(RulesViewModelProperty); }
        // Assigned by derived classes; CloseAsync destroys it and sets it to null, which is why
        // the members below check it for null.
        protected set { SetValue(RulesViewModelProperty, value); }
    }

    /// <summary>
    /// Selected schedule
    /// </summary>
    public Schedule SelectedSchedule
    {
        get { return GetValue<Schedule>(SelectedScheduleProperty); }
        set { SetValue(SelectedScheduleProperty, value); }
    }

    /// <summary>
    /// Selected condition
    /// </summary>
    public TrackedAnalyticsCondition SelectedRule
    {
        get { return GetValue<TrackedAnalyticsCondition>(SelectedRuleProperty); }
        set { SetValue(SelectedRuleProperty, value); }
    }
    
    /// <summary>
    /// Gets a value indicating whether any analytics is connected to this event feed.
    /// </summary>
    public bool IsAnyAnalyticsConnected
    {
        get { return GetValue<bool>(IsAnyAnalyticsConnectedProperty); }
        private set { SetValue(IsAnyAnalyticsConnectedProperty, value); }
    }

    #endregion

    public Command<TrackedAnalyticsCondition> RemoveRuleCommand { get; }
    public Command AddAllConditionsCommand { get; }
    public Command RemoveAllConditionsCommand { get; }
    public Command<ConditionBaseViewModel> AddConditionCommand { get; set; }

    /// <summary>
    /// Event count bounds exposed to the view: from 10 up to 300 in a 64-bit process, or up to 100
    /// in a 32-bit one.
    /// </summary>
    public int MinBoundEventCount { get; }
    public int MaxBoundEventCount { get; }

    protected ConditionSettingsViewModel(IEventFeed eventFeed, IViewModelFactory viewModelFactory, IScheduleOptions scheduleOptions)
    {
        ArgumentNullException.ThrowIfNull(eventFeed);
        ArgumentNullException.ThrowIfNull(viewModelFactory);
        ArgumentNullException.ThrowIfNull(scheduleOptions);

        EventFeed = eventFeed;
        ViewModelFactory = viewModelFactory;
        ScheduleOptions = scheduleOptions;

        // The collection expression copies the schedules into a new ObservableCollection, so later
        // changes to scheduleOptions.Schedules do not appear here.
        AvailableSchedules = [.. scheduleOptions.Schedules];
        // Widget must be set before SelectedSchedule: the schedule is looked up by
        // Widget.ScheduleId, and the SelectedSchedule case in OnPropertyChanged writes back
        // through Widget.
        Widget = eventFeed.Widget;
        SelectedSchedule = scheduleOptions.FindSchedule(Widget.ScheduleId);

        _selectionSyncManager = new(SynchronizeTreeSelection, SynchronizeVideoPanelSelection);

        AddAllConditionsCommand = new(AddAllConditions);
        RemoveAllConditionsCommand = new(RemoveAllConditions);
        // Command<ConditionBaseViewModel> binds to the overload that skips rules whose ID is
        // already in the feed.
        AddConditionCommand = new(AddCondition);
        RemoveRuleCommand = new(RemoveCondition);

        MinBoundEventCount = 10;
        MaxBoundEventCount = Environment.Is64BitProcess ? 300 : 100;
    }

    /// <summary>
    /// Forwards tree selection changes to the sync manager; other property changes of
    /// RulesViewModel are ignored.
    /// </summary>
    protected void RulesViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ConditionsViewModel.SelectedItem) && RulesViewModel != null)
        {
            _selectionSyncManager.ChannelSelectedItem = RulesViewModel.SelectedItem;
        }
    }

    /// <summary>
    /// Copies the name, description and deleted flag of each tree rule onto the feed condition with
    /// the same ID; the null-conditional call skips rules that are not in the feed.
    /// </summary>
    protected void UpdateConditionsNames()
    {
        if (RulesViewModel != null)
        {
            foreach (ConditionBaseViewModel condition in RulesViewModel.Conditions)
            {
                Conditions.FirstOrDefault(x => x.ID == condition.ID)?.UpdateName(condition.Name, condition.Description, condition.IsDeleted);
            }
        }
    }

    /// <summary>
    /// CloseAsync detaches this handler from RulesViewModel.Conditions.
    /// </summary>
    protected void ConditionsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateAnalyticsStatus();
    }

    protected void UpdateAnalyticsStatus()
    {
        // A null RulesViewModel makes this null == true, which is false; otherwise the result is
        // true only if at least one rule is not deleted.
        IsAnyAnalyticsConnected = RulesViewModel?.Conditions.Any(x => !x.IsDeleted) == true;
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // SelectedRule changes go to the sync manager; SelectedSchedule changes are stored on the
        // widget as its ScheduleId.
        switch (e.PropertyName)
        {
            case nameof(SelectedRule):
                _selectionSyncManager.PanelSelectedItem = SelectedRule;
                break;
            case nameof(SelectedSchedule):
                Widget.ScheduleId = SelectedSchedule.ScheduleID;
                break;
        }
    }

    /// <summary>
    /// Copies every field, including IsDeleted, into a new feed condition.
    /// </summary>
    private static TrackedAnalyticsCondition CreateCondition(ConditionBaseViewModel condition)
    {
        return new(condition.Name, condition.Description, condition.ID, condition.ServerMarker, condition.IsDeleted);
    }

    private void AddCondition(TrackedAnalyticsCondition condition)
    {
        EventFeed.AddCondition(condition);
    }

    private void AddCondition(ConditionBaseViewModel condition)
    {
        // Duplicate guard: a rule whose ID is already in Conditions is not added again, so
        // dropping the same rule twice adds it only once.
        if (Conditions.All(x => x.ID != condition.ID))
        {
            AddCondition(CreateCondition(condition));
        }
    }

    private void AddAllConditions()
    {
        if (RulesViewModel != null)
        {
            foreach (var condition in RulesViewModel.Conditions)
            {
                // Deleted rules are skipped, and each remaining rule goes straight to the
                // TrackedAnalyticsCondition overload.
                if (!condition.IsDeleted)
                {
                    AddCondition(CreateCondition(condition));
                }
            }
        }
    }

    public void DragOver(IDropInfo dropInfo)
    {
        // Only condition view models get the Copy effect; any other payload leaves Effects as it
        // was.
        if (dropInfo.Data is ConditionBaseViewModel)
        {
            dropInfo.Effects = DragDropEffects.Copy;
        }
    }

    public void Drop(IDropInfo dropInfo)
    {
        if (dropInfo.Data is ConditionBaseViewModel data)
        {
            // Uses the ID-checked overload, so drops follow the same duplicate rule as the
            // command.
            AddCondition(data);
        }
    }

    private void RemoveAllConditions()
    {
        EventFeed.RemoveAllConditions();
    }

    private void RemoveCondition(TrackedAnalyticsCondition condition)
    {
        EventFeed.RemoveCondition(condition);
    }

    private void SynchronizeTreeSelection(TrackedAnalyticsCondition? channel)
    {
        // A null condition passes a null ID.
        RulesViewModel?.SelectCondition(channel?.ID);
    }

    private void SynchronizeVideoPanelSelection(ConditionBaseViewModel? selectedCondition)
    {
        // Matches by ID against the feed's conditions; if nothing matches, SelectedRule keeps its
        // current value.
        var condition = Conditions.FirstOrDefault(x => x.ID == selectedCondition?.ID);

        if (condition != null)
        {
            // Setting SelectedRule runs OnPropertyChanged, which passes the same condition back to
            // the sync manager as PanelSelectedItem.
            SelectedRule = condition;
        }
    }

    protected override Task CloseAsync()
    {
        if (RulesViewModel != null)
        {
            // Detaching the handler and clearing the command remove the child view model's links
            // back to this one before it is destroyed.
            RulesViewModel.Conditions.CollectionChanged -= ConditionsOnCollectionChanged;
            RulesViewModel.AddConditionToFeedCommand = null;
            CatelViewModelHelper.Destroy(RulesViewModel);
            // The null! assignment gets past nullable checks; the null tests elsewhere depend on
            // this property being null after close.
            RulesViewModel = null!;
        }

        return base.CloseAsync();
    }

    #region Registered properties

    public static readonly PropertyData EventFeedProperty = RegisterProperty<ConditionSettingsViewModel, IEventFeed>(x => x.EventFeed);
    public static readonly PropertyData WidgetProperty = RegisterProperty<ConditionSettingsViewModel, IFeedWidget>(x => x.Widget);
    public static readonly PropertyData ConditionsProperty = RegisterProperty<ConditionSettingsViewModel, ReadOnlyObservableCollection<TrackedAnalyticsCondition>>(x => x.Conditions);
    public static readonly PropertyData IsSetupProperty = RegisterProperty<ConditionSettingsViewModel, bool>(x => x.IsSetup);
    public static readonly PropertyData MaxEventCountProperty = RegisterProperty<ConditionSettingsViewModel, int>(x => x.MaxEventCount);
    public static readonly PropertyData RulesViewModelProperty = RegisterProperty<ConditionSettingsViewModel, ConditionsViewModel>(x => x.RulesViewModel);
    public static readonly PropertyData SelectedScheduleProperty = RegisterProperty<ConditionSettingsViewModel, Schedule>(x => x.SelectedSchedule);
    public static readonly PropertyData SelectedRuleProperty = RegisterProperty<ConditionSettingsViewModel, TrackedAnalyticsCondition>(x => x.SelectedRule);

    /// <summary>
    /// The final argument makes the default true, and it stays true until UpdateAnalyticsStatus
    /// first runs.
    /// </summary>
    public static readonly PropertyData IsAnyAnalyticsConnectedProperty = RegisterProperty<ConditionSettingsViewModel, bool>(x => x.IsAnyAnalyticsConnected, true);

    #endregion
}
