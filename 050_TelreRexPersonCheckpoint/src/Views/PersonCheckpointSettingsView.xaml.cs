/*
 * Catel user control for checkpoint settings, with no code of its own.
 */
using Catel.Windows.Controls;

namespace TelreRex.PersonCheckpoint.Views;

public partial class PersonCheckpointSettingsView: UserControl
{

    public PersonCheckpointSettingsView()
    {
        InitializeComponent();
    }
}
