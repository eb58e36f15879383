/*
 * A Catel view model whose video player can be stopped, started, and cloned.
 */
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

public interface IFullscreenVideoViewModel : IViewModel
{
    void StopPlayer();
    void StartPlayer();
    IFullscreenVideoViewModel Clone();
}
