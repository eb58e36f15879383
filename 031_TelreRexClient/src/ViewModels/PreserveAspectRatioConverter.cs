/*
 * Catel converter between a single bool and a WPF Stretch: true keeps the aspect ratio (Uniform),
 * false stretches to fill.
 */
using System;
using System.Windows.Media;
using Catel.MVVM;

namespace TelreRex.Client.ViewModels;

public class PreserveAspectRatioConverter : ViewModelToModelConverterBase
{
    public PreserveAspectRatioConverter(string[] propertyNames) : base(propertyNames)
    {
    }

    /// <summary>
    /// Applies only when there is exactly one bool source and the target is a Stretch.
    /// </summary>
    public override bool CanConvert(Type[] types, Type outType, Type viewModelType)
    {
        return types.Length == 1 && types[0] == typeof(bool) && outType == typeof(Stretch);
    }

    public override object Convert(object[] values, IViewModel viewModel)
    {
        var preserveAspect = (bool)values[0];
        return preserveAspect ? Stretch.Uniform : Stretch.Fill;
    }

    public override bool CanConvertBack(Type inType, Type[] outTypes, Type viewModelType)
    {
        return outTypes.Length == 1 && outTypes[0] == typeof(Stretch) && inType == typeof(bool);
    }

    /// <summary>
    /// Any Stretch other than Fill, including None and UniformToFill, converts back to true, so for
    /// those values the round trip does not give back the same Stretch.
    /// </summary>
    public override object[] ConvertBack(object value, IViewModel viewModel)
    {
        var needPreserve = (Stretch)value != Stretch.Fill;
        return new object[] { needPreserve };
    }
}
