using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TelreRex.Utils
{
    /// <summary>
    /// Raises PropertyChanged with DetailedPropertyChangedEventArgs, which carry the old and the new
    /// value.
    /// </summary>
    public class DetailedNotifyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            var oldValue = field;
            field = value;
            PropertyChanged?.Invoke(this, new DetailedPropertyChangedEventArgs<T>(propertyName, oldValue, value));
            return true;
        }
    }
}
