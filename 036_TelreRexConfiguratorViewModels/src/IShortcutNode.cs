/*
 * A Catel view model that handles shortcut selection with optional data and returns a bool.
 */
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

public interface IShortcutNode : IViewModel
{
    bool SelectShortcut(object? shortcutData = null);
}
