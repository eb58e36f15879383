/*
 * Catel user control for checkpoint conditions, with no code of its own.
 */
using Catel.Windows.Controls;

namespace TelreRex.PersonCheckpoint.Views;

public partial class PersonCheckpointConditionsView : UserControl
{
    public PersonCheckpointConditionsView()
    {
        InitializeComponent();
    }
}
