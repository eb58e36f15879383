using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TelreRex;

/// <summary>
/// Base of the models that tell their bindings about changed properties.
/// Serializable (its handlers left out), so that the stored data contracts built on it (widgets, their
/// settings) serialize.
/// </summary>
[Serializable]
public abstract class NotifyObject : INotifyPropertyChanged
{
    [field: NonSerialized]
    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// Stores the value and raises PropertyChanged, unless the field already holds an equal value.
    /// </summary>
    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
