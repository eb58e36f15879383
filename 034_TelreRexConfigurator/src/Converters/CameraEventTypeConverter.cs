/*
 * Turns a CameraEventType into its localized display name for the settings view.
 */
using Catel.MVVM.Converters;
using TelreRex.Configurator.SDK;
using TelreRex.Settings.Automation;
using System;

namespace TelreRex.Configurator.Converters
{
    /// <summary>
    /// Возвращает строковое представление типа события камеры
    /// </summary>
    public class CameraEventTypeConverter : ValueConverterBase<CameraEventType>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(CameraEventType value, Type targetType, object parameter)
        {
            switch (value)
            {
                // The default branch runs only when no named case matches, whatever its position
                // in the switch. It returns "?" for any value outside the four listed types, such
                // as a number cast to the enum.
                default:
                    return "?";

                case CameraEventType.Alarm:
                    return Localization.CameraEvent_Alarm;

                case CameraEventType.SignalLost:
                    return Localization.CameraEvent_SignalLost;

                case CameraEventType.SignalResstore:
                    return Localization.CameraEvent_SignalResstore;

                case CameraEventType.Analitics:
                    return Localization.CameraEvent_Analitics;
            }
        }
        #endregion
    }

} 
