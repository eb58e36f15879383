// Stands in for Catel's Catel.MVVM.ViewModelToModelConverterBase.
using System;

namespace Catel.MVVM;

public abstract class ViewModelToModelConverterBase : IViewModelToModelConverter
{
    protected ViewModelToModelConverterBase(string[] propertyNames)
    {
    }

    public abstract bool CanConvert(Type[] types, Type outType, Type viewModelType);

    public abstract object Convert(object[] values, IViewModel viewModel);

    public abstract bool CanConvertBack(Type inType, Type[] outTypes, Type viewModelType);

    public abstract object[] ConvertBack(object value, IViewModel viewModel);
}
