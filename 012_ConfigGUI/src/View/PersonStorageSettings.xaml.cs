using System.Windows.Controls;

using ConfigGUI.ViewModel;

namespace ConfigGUI.View;

public partial class PersonStorageSettings : UserControl
{
    /// <summary>
    /// The code-behind loads the markup; the person grid's row handlers are wired in it.
    /// </summary>
    public PersonStorageSettings() => InitializeComponent();

    /// <summary>
    /// A person row coming into view queues its photo with the view model's loader; the loader is
    /// read here, as it is made after the page opens and its property raises no change.
    /// </summary>
    private void PersonsGrid_OnLoadingRow(object sender, DataGridRowEventArgs e)
    {
        if (e.Row.Item is PersonDataVM person)
            (DataContext as PersonStorageSettingsViewModel)?.PersonAutoLoader?.AddLoadingQueueCommand.Execute(person);
    }

    /// <summary>
    /// A person row leaving view drops its photo from the loader's queue.
    /// </summary>
    private void PersonsGrid_OnUnloadingRow(object sender, DataGridRowEventArgs e)
    {
        if (e.Row.Item is PersonDataVM person)
            (DataContext as PersonStorageSettingsViewModel)?.PersonAutoLoader?.RemoveLoadingQueueCommand.Execute(person);
    }
}
