/*
 * Exposes a settable flag telling whether debug mode is active.
 */
namespace ConfigGUI.ViewModel;

public interface IDebugModeController
{
    bool IsDebugModeActive { get; set; }
}
