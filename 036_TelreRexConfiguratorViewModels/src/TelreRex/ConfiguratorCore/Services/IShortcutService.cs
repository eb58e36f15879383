/*
 * Registers and unregisters shortcut nodes and triggers the shortcut to the selected camera's
 * security settings.
 */
using TelreRex.Configurator.ViewModels;

namespace TelreRex.ConfiguratorCore.Services;

public interface IShortcutService
{
    void ShortcutToSelectedCameraSecurity();

    void Register(IShortcutNode node);
    void Unregister(IShortcutNode node);
}
