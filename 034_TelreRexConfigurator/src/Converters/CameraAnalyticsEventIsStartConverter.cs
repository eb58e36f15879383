/*
 * Shows an analytics event's bool flag as the localized label for the event's start when true, or
 * for its end when false.
 */
using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;
using System;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Возвращает наименование начала или окончания события аналитики
    /// </summary>
    public class CameraAnalyticsEventIsStartConverter : ValueConverterBase<bool>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(bool value, Type targetType, object parameter)
        {
            return value ? Localization.CameraAnalyticsEvent_IsStart : Localization.CameraAnalyticsEvent_IsEnd;
        }
        #endregion
    }
} 
