using System.Collections.ObjectModel;
using ConfigGUI.ViewModel;
using ConfigGUI.ViewModel.Base;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// Deletes the chosen persons on the server, one by one.
/// </summary>
public class DeletePersonsDialog : PersonsBatchDialog
{
    public DeletePersonsDialog(IPersonUploader uploader, ObservableCollection<PersonDataVM> selectedPersons, ObservableCollection<PersonDataVM> persons)
        : base("Удаление персон", selectedPersons, persons, true, async person =>
        {
            var status = await uploader.DeleteAsync(person, CancellationToken.None);
            return (status is SuccessDeleteStatus, status.Message);
        })
    {
    }
}
