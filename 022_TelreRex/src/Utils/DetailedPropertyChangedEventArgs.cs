using System.ComponentModel;

namespace TelreRex.Utils
{
    public class DetailedPropertyChangedEventArgs<T> : PropertyChangedEventArgs
    {
        public DetailedPropertyChangedEventArgs(string propertyName, T oldValue, T newValue)
            : base(propertyName)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
