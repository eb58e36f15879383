/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace TelreRex.Client.Controls;

public partial class PlayerTwoButtonsView : UserControl
{
    public PlayerTwoButtonsView()
    {
        InitializeComponent();
    }
}
