/*
 * Shows a kilobyte-per-second rate as kilobits per second, or as whole megabits from 1000 kbit/s
 * upward.
 */
using Catel.MVVM.Converters;

using SDK = TelreRex.Configurator.SDK;

using System;

namespace TelreRex.Configurator.Converters
{
    public class StreamSpeedViewConverter : ValueConverterBase<int>
    {
        protected override object Convert(int kBytesPerSeconds, Type targetType, object parameter)
        {
            // Multiplies by 8 to go from bytes to bits, so 100 KB/s becomes 800 kbit/s.
            var kBitsPerSeconds = 8 * kBytesPerSeconds;
            string displayText = $"{kBitsPerSeconds} {SDK.Localization.KBitsPerSecondsUnits}";

            if (kBitsPerSeconds < 1000)
            {
                return displayText;
            }

            // Integer division truncates: 150 KB/s is 1200 kbit/s and shows as 1 with the megabit
            // unit.
            int mBitsPerSeconds = kBitsPerSeconds / 1000;
            return $"{mBitsPerSeconds} {SDK.Localization.MBitsPerSecondsUnits}";
        }
    }
}
