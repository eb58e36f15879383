/*
 * Converts a value into the percentage of it named by the converter parameter, and can be used
 * directly as a XAML markup extension.
 */
using System;
using System.Globalization;
using System.Windows.Markup;
using Catel.MVVM.Converters;

namespace TelreRex.Reports.Visitors.Converters
{
    public class PercentageConverter : MarkupExtension, IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value) * System.Convert.ToDouble(parameter) / 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Every markup use shares one lazily created static instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ??= new PercentageConverter();
        }

        #endregion

        #region Fields

        private static PercentageConverter _instance;

        #endregion
    }
}
