// Stands in for Catel's Catel.MVVM.IViewModelToModelConverter: converts between model properties and one
// view-model property.
using System;

namespace Catel.MVVM;

public interface IViewModelToModelConverter
{
    bool CanConvert(Type[] types, Type outType, Type viewModelType);

    object Convert(object[] values, IViewModel viewModel);

    bool CanConvertBack(Type inType, Type[] outTypes, Type viewModelType);

    object[] ConvertBack(object value, IViewModel viewModel);
}
