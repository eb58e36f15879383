// Stands in for Catel's Catel.Data.PropertyData: a property registered on a ModelBase type.
using System;

namespace Catel.Data;

public class PropertyData
{
    private readonly Func<object> _createDefaultValue;
    private readonly Action<object, AdvancedPropertyChangedEventArgs> _propertyChangedEventHandler;

    internal PropertyData(string name, Type type, Func<object> createDefaultValue,
        Action<object, AdvancedPropertyChangedEventArgs> propertyChangedEventHandler, bool validatesValue = true)
    {
        ValidatesValue = validatesValue;
        Name = name;
        Type = type;
        _createDefaultValue = createDefaultValue;
        _propertyChangedEventHandler = propertyChangedEventHandler;
    }

    public string Name { get; }

    public Type Type { get; }

    /// <summary>
    /// Whether a change of the value starts a validation of its model.
    /// </summary>
    internal bool ValidatesValue { get; }

    /// <summary>
    /// A default given as another numeric type, such as an int for a double, is converted to the
    /// property's type.
    /// </summary>
    internal object GetDefaultValue()
    {
        var value = _createDefaultValue?.Invoke();
        var valueType = Nullable.GetUnderlyingType(Type) ?? Type;
        if (value == null)
        {
            return Type.IsValueType && valueType == Type ? Activator.CreateInstance(Type) : null;
        }

        return !valueType.IsInstanceOfType(value) && value is IConvertible && valueType.IsPrimitive
            ? Convert.ChangeType(value, valueType)
            : value;
    }

    internal void RaiseChanged(object model, AdvancedPropertyChangedEventArgs e) => _propertyChangedEventHandler?.Invoke(model, e);
}
