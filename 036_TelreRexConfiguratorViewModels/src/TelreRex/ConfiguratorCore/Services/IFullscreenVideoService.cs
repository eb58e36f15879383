/*
 * Tracks whether fullscreen video is open, and opens it from a view model or closes it.
 */
using TelreRex.Configurator.ViewModels;

namespace TelreRex.ConfiguratorCore.Services;

public interface IFullscreenVideoService
{
    bool IsFullscreenOpen { get; }

    void ShowFullscreen(IFullscreenVideoViewModel originalViewModel);
    
    void CloseFullscreen();
}
