/*
 * Exposes the current PTZ view model, which may be null, and a write-only active flag.
 */
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

public interface IPtzViewChooser
{
    ViewModelBase? CurrentPtzViewModel { get; }
    bool IsActive { set; }
}
