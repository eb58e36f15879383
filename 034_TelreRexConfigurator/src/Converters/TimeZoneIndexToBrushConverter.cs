/*
 * Chooses a brush for a time zone index: 0 is red, 1 is gold and 2 is dodger blue.
 */
using Catel.MVVM.Converters;

using System;
using System.Windows.Media;

namespace TelreRex.Configurator.Converters
{
    public class TimeZoneIndexToBrushConverter : ValueConverterBase<int>
    {
        protected override object Convert(int value, Type targetType, object parameter)
        {
            switch (value)
            {
                case 0:
                    return Brushes.Red;

                case 1:
                    return Brushes.Gold;

                case 2:
                    return Brushes.DodgerBlue;

                // Any other index, including a negative one, falls back to black.
                default:
                    return Brushes.Black;
            }
        }
    }
}
