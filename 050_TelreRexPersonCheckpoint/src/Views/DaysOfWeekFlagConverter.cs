using System;
using Catel.MVVM.Converters;
using TelreRex.UICommon;

namespace TelreRex.PersonCheckpoint.Views;

/// <summary>
/// A weekday check box over a DaysOfWeek: checked when the days hold the DayOfWeek given as the
/// parameter; checking or clearing it sets or clears that day in the days it last showed. It keeps
/// those days, so each binding needs its own instance (as a markup extension in a view's own
/// markup, not in a template, whose bindings its items share).
/// </summary>
public class DaysOfWeekFlagConverter : ValueConverterBase<DaysOfWeek>
{
    private DaysOfWeek _days;

    protected override object Convert(DaysOfWeek value, Type targetType, object parameter)
    {
        _days = value;
        return value.HasDay((DayOfWeek)parameter);
    }

    protected override object ConvertBack(object value, Type targetType, object parameter)
    {
        var day = (DaysOfWeek)(1 << (int)(DayOfWeek)parameter);
        _days = value is true ? _days | day : _days & ~day;
        return _days;
    }
}
