/*
 * Backs the form for adding or editing a time profile, which combines selected weekdays with a
 * time range edited through an EditableTimeRange. Each change to the editable range is validated.
 * A valid range is copied into SelectedTimeRange; otherwise the opposite bound is pushed 60
 * seconds away. GetTimeProfile packs the current selection into a new TimeProfile. ResetValues
 * reloads the form and moves the change handler onto the new editable range.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace TelreRex.Client.ViewModels;

public class TimeZoneAdditionFormViewModel : ViewModelBase
{
    public static readonly PropertyData SelectedDaysOfWeekProperty = RegisterProperty<TimeZoneAdditionFormViewModel, DaysOfWeek>(nameof(SelectedDaysOfWeek));

    public DaysOfWeek SelectedDaysOfWeek
    {
        get => GetValue<DaysOfWeek>(SelectedDaysOfWeekProperty);
        set => SetValue(SelectedDaysOfWeekProperty, value);
    }

    public static readonly PropertyData SelectedTimeRangeProperty = RegisterProperty<TimeZoneAdditionFormViewModel, TimeRange>(nameof(SelectedTimeRange));

    public TimeRange SelectedTimeRange
    {
        get => GetValue<TimeRange>(SelectedTimeRangeProperty);
        set => SetValue(SelectedTimeRangeProperty, value);
    }

    public static readonly PropertyData EditableTimeRangeProperty = RegisterProperty<TimeZoneAdditionFormViewModel, EditableTimeRange>(nameof(EditableTimeRange));

    public EditableTimeRange EditableTimeRange
    {
        get => GetValue<EditableTimeRange>(EditableTimeRangeProperty);
        set => SetValue(EditableTimeRangeProperty, value);
    }

    public TimeZoneAdditionFormViewModel()
    {
        SelectedTimeRange = TimeRange.AllDay;
        SelectedDaysOfWeek = DaysOfWeek.Anyday;
        // The editable range is seeded from the selection. Later edits are written back by
        // OnEditableTimeRangePropertyChanged.
        EditableTimeRange = new EditableTimeRange(SelectedTimeRange);
        EditableTimeRange.PropertyChanged += OnEditableTimeRangePropertyChanged;
    }

    private void OnEditableTimeRangePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        TimeSpan start = EditableTimeRange.GetStartTime();
        TimeSpan end = EditableTimeRange.GetEndTime();
        // Whole minutes are compared. For example, a start of 10:00:30 and an end of 10:00:50 both
        // floor to 600 minutes, so that range is rejected.
        if (Math.Floor(start.TotalMinutes) < Math.Floor(end.TotalMinutes))
        {
            // SelectedTimeRange is changed in place rather than reassigned, so no change
            // notification is raised for it here. The catch-all notification at the end covers
            // that.
            SelectedTimeRange.Start = start;
            SelectedTimeRange.End = end;
        }
        else
        {
            double startSec = start.TotalSeconds;
            double endSec = end.TotalSeconds;
            // A property name containing "start", ignoring case, means the start was edited. In
            // that case the end moves to start plus 60 s, capped at 86399 s. For example, a start
            // of 86370 s gives min(86430, 86399) = 86399.
            if (e.PropertyName.ToLower().Contains("start"))
            {
                double newEndSec = Math.Min(startSec + 60, 86399);
                EditableTimeRange.SetEndTime(TimeSpan.FromSeconds(newEndSec));
            }
            else
            {
                // Otherwise the end was edited, and the start moves to end minus 60 s, floored at
                // 0. For example, an end of 20 s gives max(0, -40) = 0.
                double newStartSec = Math.Max(0, endSec - 60);
                EditableTimeRange.SetStartTime(TimeSpan.FromSeconds(newStartSec));
            }
        }
        RaisePropertyChanged(string.Empty);
    }

    public TimeProfile GetTimeProfile()
    {
        return new TimeProfile(SelectedTimeRange, SelectedDaysOfWeek);
    }

    public void ResetValues(TimeRange? timeRange = null, DaysOfWeek daysOfWeek = DaysOfWeek.Anyday)
    {
        SelectedDaysOfWeek = daysOfWeek;
        SelectedTimeRange = timeRange ?? TimeRange.AllDay;
        // The handler is removed from the old range before it is replaced, so the discarded
        // instance can no longer drive this form.
        EditableTimeRange.PropertyChanged -= OnEditableTimeRangePropertyChanged;
        EditableTimeRange = new EditableTimeRange(SelectedTimeRange);
        EditableTimeRange.PropertyChanged += OnEditableTimeRangePropertyChanged;
    }

    protected override Task CloseAsync()
    {
        EditableTimeRange.PropertyChanged -= OnEditableTimeRangePropertyChanged;
        return base.CloseAsync();
    }
}
