/*
 * Editable screen with a save check, a save command and a warning text shown on leaving.
 */
using RendaTra;

namespace ConfigGUI.ViewModel.CarStorageViewModels;

public interface IEditable
{
    bool CanSave();
    string BackWarningText { get; }
    RelayCommand SaveCommand { get; }
}
