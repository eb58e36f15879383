// Stands in for Catel's Catel.MVVM.Converters.ValueConverterBase<TConvert>: a converter, usable as a
// markup extension, whose Convert takes the value typed.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace Catel.MVVM.Converters;

public abstract class ValueConverterBase<TConvert> : MarkupExtension, IValueConverter
{
    public CultureInfo CurrentCulture { get; private set; }

    /// <summary>
    /// A converter that a subclass may hand its result on to.
    /// </summary>
    public IValueConverter Link { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    /// <summary>
    /// A value of another type, such as an unset binding value, is converted as default(TConvert).
    /// </summary>
    public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        CurrentCulture = culture;
        return Convert(value is TConvert typed ? typed : default, targetType, parameter);
    }

    public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        CurrentCulture = culture;
        return ConvertBack(value, targetType, parameter);
    }

    protected abstract object Convert(TConvert value, Type targetType, object parameter);

    protected virtual object ConvertBack(object value, Type targetType, object parameter) => DependencyProperty.UnsetValue;
}
