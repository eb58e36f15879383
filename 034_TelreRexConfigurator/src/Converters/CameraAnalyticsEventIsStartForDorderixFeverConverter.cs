/*
 * Shows an analytics event's bool flag as a start label when true or an end label when false,
 * using localized strings separate from the general analytics start and end labels.
 */
using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;
using System;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Возвращает наименование начала или окончания события аналитики
    /// </summary>
    public class CameraAnalyticsEventIsStartForDorderixFeverConverter : ValueConverterBase<bool>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(bool value, Type targetType, object parameter)
        {
            return value ? Localization.CameraAnalyticsEvent_IsStartForDorderixFever : Localization.CameraAnalyticsEvent_IsEndForDorderixFever;
        }
        #endregion
    }
} 
