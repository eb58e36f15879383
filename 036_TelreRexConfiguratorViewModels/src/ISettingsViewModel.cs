/*
 * A settings view model contract that pairs unsaved-change state with an apply command and
 * external-change state with a refresh command.
 */
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels
{
    public interface ISettingsViewModel
    {
        bool HasUnsavedChanges { get; }
        Command ApplySettingsCommand { get; }

        bool HasExternalChanges { get; }
        Command RefreshSettingsCommand { get; }
    }
}
