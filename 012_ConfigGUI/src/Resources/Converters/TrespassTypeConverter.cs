/*
 * Maps TrespassType values to fixed uppercase labels for one-way WPF bindings, and the subclasses
 * differ only in the text shown for Cross. A value that is not a TrespassType, or an enum member
 * without a case, yields DependencyProperty.UnsetValue, so the binding falls back to its own
 * fallback or default value.
 */
using System;
using System.Globalization;
using System.Windows;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Converters
{
    public abstract class TrespassTypeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TrespassType type)
                switch (type)
                {
                    case TrespassType.Touch:
                        return "КАСАНИЕ";
                    case TrespassType.Cross:
                        return Cross;
                    case TrespassType.Full:
                        return "ОБЪЕКТ ПОЛНОСТЬЮ";
                    case TrespassType.Stay:
                        return "ПО ВРЕМЕНИ";
                }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Each subclass returns its own Cross label, while the Touch, Full and Stay labels are
        /// shared.
        /// </summary>
        protected abstract string Cross { get; }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting a label back to a TrespassType is not supported, so these converters suit
            // one-way bindings only.
            throw new NotSupportedException();
        }
    }
    
    [System.Windows.Data.ValueConversion(typeof(TrespassType), typeof(string))]
    public class LineCrossingTrespassTypeConverter : TrespassTypeConverter
    {
        protected override string Cross => "ПЕРЕСЕЧЕНИЕ ЛИНИИ";
    }
    
    [System.Windows.Data.ValueConversion(typeof(TrespassType), typeof(string))]
    public class ZoneIntrusionTrespassTypeConverter : TrespassTypeConverter
    {
        protected override string Cross => "ПЕРЕСЕЧЕНИЕ ГРАНИЦЫ";
    }
}
