// Stands in for Catel's Catel.MVVM.DefaultViewModelToModelMappingConverter: the mapping that copies one
// model value unchanged.
using System;

namespace Catel.MVVM;

public class DefaultViewModelToModelMappingConverter : ViewModelToModelConverterBase
{
    public DefaultViewModelToModelMappingConverter(string[] propertyNames)
        : base(propertyNames)
    {
    }

    public override bool CanConvert(Type[] types, Type outType, Type viewModelType) => types.Length == 1;

    public override object Convert(object[] values, IViewModel viewModel) => values[0];

    public override bool CanConvertBack(Type inType, Type[] outTypes, Type viewModelType) => outTypes.Length == 1;

    public override object[] ConvertBack(object value, IViewModel viewModel) => new[] { value };
}
