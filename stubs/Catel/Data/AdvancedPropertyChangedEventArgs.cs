// Stands in for Catel's Catel.Data.AdvancedPropertyChangedEventArgs: a change with its old and new value.
using System.ComponentModel;

namespace Catel.Data;

public class AdvancedPropertyChangedEventArgs : PropertyChangedEventArgs
{
    public AdvancedPropertyChangedEventArgs(object sender, string propertyName, object oldValue, object newValue)
        : base(propertyName)
    {
        OldValue = oldValue;
        NewValue = newValue;
    }

    public object OldValue { get; }

    public object NewValue { get; }
}
