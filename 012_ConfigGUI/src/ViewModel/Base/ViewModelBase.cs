using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.ViewModel.Base;

/// <summary>
/// A view model that can take a parameter after it is created; setting Parameter calls
/// OnParameterInitialized.
/// </summary>
public abstract class ViewModelBase : NotifyObject, IDisposable
{
    private object? _parameter;

    public object? Parameter
    {
        get => _parameter;
        set
        {
            _parameter = value;
            OnParameterInitialized();
        }
    }

    protected virtual void OnParameterInitialized()
    {
    }

    public virtual void Dispose()
    {
    }
}
