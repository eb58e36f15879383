// Stands in for Catel's Catel.Data.PropertyData: a property registered on a ModelBase type.
using System;

namespace Catel.Data;

public class PropertyData
{
    private readonly Func<object> _createDefaultValue;
    private readonly Action<object, AdvancedPropertyChangedEventArgs> _propertyChangedEventHandler;

    internal PropertyData(string name, Type type, Func<object> createDefaultValue,
        Action<object, AdvancedPropertyChangedEventArgs> propertyChangedEventHandler)
    {
        Name = name;
        Type = type;
        _createDefaultValue = createDefaultValue;
        _propertyChangedEventHandler = propertyChangedEventHandler;
    }

    public string Name { get; }

    public Type Type { get; }

    internal object GetDefaultValue()
    {
        var value = _createDefaultValue?.Invoke();
        if (value == null && Type.IsValueType && Nullable.GetUnderlyingType(Type) == null)
        {
            return Activator.CreateInstance(Type);
        }

        return value;
    }

    internal void RaiseChanged(object model, AdvancedPropertyChangedEventArgs e) => _propertyChangedEventHandler?.Invoke(model, e);
}
