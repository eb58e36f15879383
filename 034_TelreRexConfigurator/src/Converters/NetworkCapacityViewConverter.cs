/*
 * Formats an integer megabit-per-second count for display by appending the localized
 * megabits-per-second unit, so 100 becomes "100" followed by a space and that unit.
 */
using Catel.MVVM.Converters;

using SDK = TelreRex.Configurator.SDK;

using System;

namespace TelreRex.Configurator.Converters
{
    public class NetworkCapacityViewConverter : ValueConverterBase<int>
    {
        protected override object Convert(int mBitsPerSecond, Type targetType, object parameter)
        {
            return $"{mBitsPerSecond} {SDK.Localization.MBitsPerSecondsUnits}";
        }
    }
}
