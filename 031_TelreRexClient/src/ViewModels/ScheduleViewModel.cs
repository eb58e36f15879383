using System;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// The editor of one schedule: its name and its time zones. The schedule settings point it at the
/// selected schedule (Schedule may be swapped) and act on its delete and copy requests.
/// </summary>
public class ScheduleViewModel : ViewModelBase
{
    public static readonly PropertyData ScheduleProperty = RegisterProperty<ScheduleViewModel, Schedule>(x => x.Schedule);
    public static readonly PropertyData TimeZoneSelectorViewModelProperty =
        RegisterProperty<ScheduleViewModel, TimeZoneSelectorViewModel>(x => x.TimeZoneSelectorViewModel);

    public ScheduleViewModel(Schedule schedule, IViewModelFactory viewModelFactory)
    {
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        Schedule = schedule ?? throw new ArgumentNullException(nameof(schedule));

        DeleteScheduleCommand = new Command(() => ScheduleDeleteRequested?.Invoke(Schedule.ScheduleID));
        CopyScheduleCommand = new Command(() => ScheduleCopyRequested?.Invoke(Schedule.ScheduleID));
    }

    public event ScheduleRequest ScheduleDeleteRequested;

    public event ScheduleRequest ScheduleCopyRequested;

    private IViewModelFactory ViewModelFactory { get; }

    public Schedule Schedule
    {
        get => GetValue<Schedule>(ScheduleProperty);
        set => SetValue(ScheduleProperty, value);
    }

    public string ScheduleName
    {
        get => Schedule.ScheduleName;
        set
        {
            Schedule.ScheduleName = value;
            RaisePropertyChanged(nameof(ScheduleName));
        }
    }

    /// <summary>
    /// The time zones of the schedule shown; made anew for each schedule.
    /// </summary>
    public TimeZoneSelectorViewModel TimeZoneSelectorViewModel
    {
        get => GetValue<TimeZoneSelectorViewModel>(TimeZoneSelectorViewModelProperty);
        private set => SetValue(TimeZoneSelectorViewModelProperty, value);
    }

    public Command DeleteScheduleCommand { get; }

    public Command CopyScheduleCommand { get; }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.PropertyName == nameof(Schedule) && Schedule != null)
        {
            TimeZoneSelectorViewModel?.Destroy();
            TimeZoneSelectorViewModel = ViewModelFactory.CreateViewModel<TimeZoneSelectorViewModel>(Schedule.TimeProfiles);
            RaisePropertyChanged(nameof(ScheduleName));
        }
    }

    protected override Task CloseAsync()
    {
        TimeZoneSelectorViewModel?.Destroy();
        return base.CloseAsync();
    }
}
