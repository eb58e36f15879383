/*
 * Lets the user manage a list of schedules taken from IScheduleOptions: add, select, copy and
 * delete them. A single ScheduleViewModel is created for the first non-null selection. After that
 * it is reused, with its Schedule swapped whenever SelectedSchedule changes. That child raises
 * delete and copy requests carrying a schedule ID, which this class looks up in the list. A
 * CollectionChangedHandler watches the list so that removing the selected schedule moves the
 * selection. CloseAsync unsubscribes and destroys the child, then disposes the handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;

// ReSharper disable once RedundantUsingDirective
using JetBrains.Annotations;

namespace TelreRex.Client.ViewModels;

public class ScheduleSettingsViewModel : ViewModelBase
{
    /// <summary>
    /// Watches Schedules and passes the affected items to OnAddSchedule or OnRemoveSchedule; it
    /// stays active until CloseAsync disposes it.
    /// </summary>
    private readonly CollectionChangedHandler<Schedule> _handler;

    /// <summary>
    /// Конструктор
    /// </summary>
    public ScheduleSettingsViewModel(IScheduleOptions scheduleOptions, IViewModelFactory viewModelFactory)
    {
        this.ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));
        // ViewModelFactory must be set before SelectedSchedule. That assignment runs
        // OnPropertyChanged, which creates the child view model through the factory when the list
        // is not empty.
        this.ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

        // Keeps the collection instance returned by the options, so adds and removes made here
        // change that instance.
        this.Schedules = this.ScheduleOptions.Schedules;
        this.SelectedSchedule = this.Schedules.FirstOrDefault();

        this.AddScheduleCommand = new Command(this.AddSchedule);

        this._handler = new CollectionChangedHandler<Schedule>(this.Schedules,
            this.OnAddSchedule,
            this.OnRemoveSchedule);
    }

    private void OnRemoveSchedule(IEnumerable<Schedule> schedules)
    {
        // If the selected schedule was removed, the last remaining one is selected. With an empty
        // list this gives null, and OnPropertyChanged then leaves the child view model unchanged.
        if (schedules.Contains(this.SelectedSchedule))
        {
            this.SelectedSchedule = this.Schedules.LastOrDefault();
        }
    }

    /// <summary>
    /// Nothing happens on add, because AddSchedule selects new items itself.
    /// </summary>
    private void OnAddSchedule(IEnumerable<Schedule> schedules)
    {
    }

    void CreateScheduleViewModel(Schedule schedule)
    {
        ScheduleViewModel = this.ViewModelFactory.CreateViewModel<ScheduleViewModel>(schedule);
        ScheduleViewModel.ScheduleDeleteRequested += this.DeleteSchedule;
        // These subscriptions are undone in DestroyScheduleViewModel before the child is
        // destroyed.
        ScheduleViewModel.ScheduleCopyRequested += this.CopySchedule;
    }

    void CopySchedule(string scheduleID)
    {
        var schedule = this.FindSchedule(scheduleID);
        // An ID that matches no schedule is ignored.
        if (schedule == null)
        {
            return;
        }

        var newSchedule = (Schedule)schedule.Clone();
        // The copy is named after its source with a suffix, for example "Расписание 1" becomes
        // "Расписание 1 - Копия". AddSchedule then selects the copy.
        newSchedule.ScheduleName = $"{schedule.ScheduleName} - Копия";

        this.AddSchedule(newSchedule);
    }

    Schedule FindSchedule(string scheduleID)
    {
        // Returns the first schedule whose ScheduleID matches, or null when none does.
        return this.Schedules.FirstOrDefault(x => x.ScheduleID == scheduleID);
    }

    void DeleteSchedule(string scheduleID)
    {
        var schedule = this.FindSchedule(scheduleID);
        if (schedule != null)
        {
            this.Schedules.Remove(schedule);
        }
    }

    void DestroyScheduleViewModel()
    {
        // Does nothing when no child exists; otherwise it unsubscribes first, so the destroyed
        // child no longer calls back into this view model.
        if (this.ScheduleViewModel == null)
        {
            return;
        }

        ScheduleViewModel.ScheduleDeleteRequested -= this.DeleteSchedule;
        ScheduleViewModel.ScheduleCopyRequested -= this.CopySchedule;
        CatelViewModelHelper.Destroy(this.ScheduleViewModel);
        this.ScheduleViewModel = null;
    }

    protected override Task CloseAsync()
    {
        DestroyScheduleViewModel();
        this._handler.Dispose();

        return base.CloseAsync();
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        // A null selection is ignored, so the child keeps its last schedule.
        if (e.PropertyName == nameof(this.SelectedSchedule) && this.SelectedSchedule != null)
        {
            if (this.ScheduleViewModel == null)
            {
                CreateScheduleViewModel(this.SelectedSchedule);
            }
            else
            {
                // The existing child is reused and only its Schedule is replaced, which keeps its
                // event subscriptions in place.
                this.ScheduleViewModel.Schedule = this.SelectedSchedule;
            }
        }

        base.OnPropertyChanged(e);
    }

    void AddSchedule()
    {
        // Passes the names of all current schedules, the base name "Расписание" and the pattern
        // "{0} {1}" to UniqueNameHelper to name the new schedule.
        var schedule = new Schedule(UniqueNameHelper.GetUniqueName(Schedules.Select(x => x.ScheduleName).ToArray(),
            "Расписание",
            "{0} {1}"));
        this.AddSchedule(schedule);
    }

    void AddSchedule(Schedule schedule)
    {
        // Adding before selecting keeps SelectedSchedule a member of Schedules. The selection
        // change then points the child view model at the new schedule.
        this.Schedules.Add(schedule);
        this.SelectedSchedule = schedule;
    }

    public static readonly PropertyData ScheduleViewModelProperty = RegisterProperty<ScheduleSettingsViewModel, ScheduleViewModel>(x => x.ScheduleViewModel);

    public Schedule SelectedSchedule
    {
        get { return this.GetValue<Schedule>(SelectedScheduleProperty); }
        set { SetValue(SelectedScheduleProperty, value); }
    }

    public static readonly PropertyData SelectedScheduleProperty =
        RegisterProperty<ScheduleSettingsViewModel, Schedule>(x => x.SelectedSchedule);

    public ObservableCollection<Schedule> Schedules { get; }

    private IScheduleOptions ScheduleOptions { get; }

    private IViewModelFactory ViewModelFactory { get; }

    public ScheduleViewModel ScheduleViewModel
    {
        get { return this.GetValue<ScheduleViewModel>(ScheduleViewModelProperty); }
        private set { SetValue(ScheduleViewModelProperty, value); }
    }

    public Command AddScheduleCommand { get; }
}
