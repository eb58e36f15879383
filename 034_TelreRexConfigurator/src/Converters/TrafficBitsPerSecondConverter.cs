/*
 * Turns an integer traffic value into text in kilobit or megabit units.
 */
using Catel.MVVM.Converters;

using SDK = TelreRex.Configurator.SDK;

using System;

namespace TelreRex.Configurator.Converters
{
    public class TrafficBitsPerSecondConverter : ValueConverterBase<int>
    {
        protected override object Convert(int value, Type targetType, object parameter)
        {
            // For example, 128000 divides to 1000 and shows with the kilobit unit. From 10240 up
            // the result is divided by 1024 again, so 2621440 becomes 20480 and then 20 with the
            // megabit unit.
            int mBitsPerSecond = value / 128;

            if (mBitsPerSecond < 10240)
            {
                return mBitsPerSecond + " " + SDK.Localization.KBitsPerSecondsUnits;
            }
            else
            {
                return (mBitsPerSecond / 1024) + " " + SDK.Localization.MBitsPerSecondsUnits;
            }
        }
    }
}
