/*
 * Catel user control for the checkpoint feed, with no code of its own.
 */
using Catel.Windows.Controls;

namespace TelreRex.PersonCheckpoint.Views;

public partial class PersonCheckpointFeedView: UserControl
{
    public PersonCheckpointFeedView()
    {
        InitializeComponent();
    }
}
