using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ConfigGUI.ViewModel.EditChannelModules;

/// <summary>
/// Base of the program's models and view models that tell their bindings about changed properties.
/// </summary>
public abstract class NotifyObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public void RaisePropertyChanged(string? propertyName) => OnPropertyChanged(propertyName);

    /// <summary>
    /// Stores the value and raises PropertyChanged, unless the field already holds an equal value.
    /// </summary>
    protected bool RaisePropertyChanged<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
