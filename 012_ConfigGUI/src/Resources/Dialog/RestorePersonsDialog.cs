using System.Collections.ObjectModel;
using ConfigGUI.ViewModel;
using ConfigGUI.ViewModel.Base;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// Restores the chosen deleted persons on the server, one by one.
/// </summary>
public class RestorePersonsDialog : PersonsBatchDialog
{
    public RestorePersonsDialog(IPersonUploader uploader, ObservableCollection<PersonDataVM> selectedPersons, ObservableCollection<PersonDataVM> persons)
        : base("Восстановление персон", selectedPersons, persons, false, async person =>
        {
            var status = await uploader.RestoreAsync(person, CancellationToken.None);
            return (status is SuccessRestoreStatus, status.Message);
        })
    {
    }
}
