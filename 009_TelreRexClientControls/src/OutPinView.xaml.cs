/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls;

public partial class OutPinView : UserControl
{
    public OutPinView()
    {
        InitializeComponent();
    }
}
