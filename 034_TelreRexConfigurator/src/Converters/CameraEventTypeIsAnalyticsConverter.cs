/*
 * Yields true only for the Analitics camera event type and false for every other value, including
 * values outside the enum.
 */
using System;
using Catel.MVVM.Converters;
using TelreRex.Settings.Automation;

namespace TelreRex.Configurator.Converters
{
    public class CameraEventTypeIsAnalyticsConverter : ValueConverterBase<CameraEventType>
    {
        #region Overrides of ValueConverterBase

        protected override object Convert(CameraEventType value, Type targetType, object parameter)
        {
            return value == CameraEventType.Analitics;
        }
        #endregion
    }
}
