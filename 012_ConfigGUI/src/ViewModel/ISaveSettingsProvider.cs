/*
 * Save-state contract for a settings screen: status texts, progress and button-enabled flags, a
 * SaveSettings event and a SaveTime.
 */
using System;
namespace ConfigGUI.ViewModel;

public interface ISaveSettingsProvider
{
    string ErrorSaveText { get; set; }
    string SaveChangesText { get; set; }
    string SuccesSaveText { get; set; }
    bool IsSaveProgress { get; set; }
    bool IsSaveBtnEnabled { get; set; }
    event EventHandler SaveSettings;
    DateTime SaveTime { get; }
}
