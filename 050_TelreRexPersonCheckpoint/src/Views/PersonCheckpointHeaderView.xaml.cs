/*
 * Plain WPF user control for the checkpoint header, not a Catel one.
 */
using System.Windows.Controls;

namespace TelreRex.PersonCheckpoint.Views;

public partial class PersonCheckpointHeaderView : UserControl
{
    public PersonCheckpointHeaderView()
    {
        InitializeComponent();
    }
}
