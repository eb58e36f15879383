/*
 * Formats a kilobyte-per-second rate as text in kilobyte or megabyte units, and hides negative
 * values.
 */
using Catel.MVVM.Converters;

using SDK = TelreRex.Configurator.SDK;

using System;
using System.Windows;

namespace TelreRex.Configurator.Converters
{
    public class TrafficBytesPerSecondConverter : ValueConverterBase<int>
    {
        protected override object Convert(int value, Type targetType, object parameter)
        {
            int kBytesPerSecond = value;

            // A negative rate returns UnsetValue, so the binding falls back to its fallback or
            // default value instead of showing text.
            if (kBytesPerSecond < 0)
            {
                return DependencyProperty.UnsetValue;
            }
            else if (kBytesPerSecond < 10240)
            {
                return $"{kBytesPerSecond} {SDK.Localization.KBytesPerSecondsUnits}";
            }
            else
            {
                // From 10240 up the value is divided by 1024 with truncation, so 15000 shows as 14
                // with the megabytes unit.
                return $"{kBytesPerSecond / 1024} {SDK.Localization.MBytesPerSecondsUnits}";
            }
        }
    }
}
