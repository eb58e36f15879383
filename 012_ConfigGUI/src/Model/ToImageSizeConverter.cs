/*
 * Combines two bound values, width and height, into an ImageSize for a WPF multi-binding.
 * Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.Model;

public class ToImageSizeConverter : IMultiValueConverter
{
    public object Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values is { Length: 2 })
        {
            try
            {
                var width = System.Convert.ToDouble(values[0]);
                var height = System.Convert.ToDouble(values[1]);
                return new ImageSize(width, height);
            }
            catch (Exception)
            {
                return new ImageSize(0, 0);
            }
        }

        return new ImageSize(0, 0);
    }

    public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
