using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// A page of a wizard: the wizard starts the page it shows and stops the page it leaves.
/// </summary>
public abstract class SlideViewModel : ViewModelBase
{
    public abstract void Start();

    public abstract void Stop();
}
