/*
 * Catel user control for the checkpoint widget, with no code of its own.
 */
using Catel.Windows.Controls;

namespace TelreRex.PersonCheckpoint.Views;

public partial class PersonCheckpointWidgetView: UserControl
{
    public PersonCheckpointWidgetView()
    {
        InitializeComponent();
    }
}
