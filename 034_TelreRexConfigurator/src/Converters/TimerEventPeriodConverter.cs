/*
 * Turns a TimerEventPeriod into the localized name of the weekday, or into the every-day label.
 */
using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;
using TelreRex.Settings.Automation;
using System;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Возвращает строковое представление дня недели
    /// </summary>
    public class TimerEventPeriodConverter : ValueConverterBase<TimerEventPeriod>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(TimerEventPeriod value, Type targetType, object parameter)
        {
            switch (value)
            {
                // EachDay and the seven weekdays, Sunday through Saturday, each have their own
                // localized name. Any other value shows "?". The default branch runs only when no
                // case matches, even though it is written first.
                default:
                    return "?";

                case TimerEventPeriod.EachDay:
                    return Localization.EachDay;

                case TimerEventPeriod.Sunday:
                    return Localization.Sunday;

                case TimerEventPeriod.Monday:
                    return Localization.Monday;

                case TimerEventPeriod.Tuesday:
                    return Localization.Tuesday;

                case TimerEventPeriod.Wednesday:
                    return Localization.Wednesday;

                case TimerEventPeriod.Thursday:
                    return Localization.Thursday;

                case TimerEventPeriod.Friday:
                    return Localization.Friday;

                case TimerEventPeriod.Saturday:
                    return Localization.Saturday;
            }
        }
        #endregion
    }
}
