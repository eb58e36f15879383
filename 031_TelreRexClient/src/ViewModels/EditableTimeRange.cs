using System;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// The start and end of a time zone's range as the form edits them; each change is raised under
/// the name of the end it changes (StartTime, EndTime).
/// </summary>
public class EditableTimeRange : NotifyObject
{
    private TimeSpan _startTime;
    private TimeSpan _endTime;

    public EditableTimeRange(TimeRange timeRange)
    {
        if (timeRange == null) throw new ArgumentNullException(nameof(timeRange));
        _startTime = timeRange.Start;
        _endTime = timeRange.End;
    }

    public TimeSpan StartTime
    {
        get => _startTime;
        set => SetProperty(ref _startTime, value);
    }

    public TimeSpan EndTime
    {
        get => _endTime;
        set => SetProperty(ref _endTime, value);
    }

    public TimeSpan GetStartTime() => StartTime;

    public TimeSpan GetEndTime() => EndTime;

    public void SetStartTime(TimeSpan startTime) => StartTime = startTime;

    public void SetEndTime(TimeSpan endTime) => EndTime = endTime;
}
