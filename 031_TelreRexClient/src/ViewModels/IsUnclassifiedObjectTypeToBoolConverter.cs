/*
 * XAML converter that returns true when an object class is UnclassifiedObjectType or a subclass of
 * it, and false otherwise, including for null.
 */
using System;
using Catel.MVVM.Converters;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels
{
    public class IsUnclassifiedObjectTypeToBoolConverter : ValueConverterBase<ObjectClassType>
    {
        protected override object Convert(ObjectClassType value, Type targetType, object parameter)
        {
            return value is UnclassifiedObjectType;
        }
    }
}
