/*
 * A user control with no code beyond loading its markup.
 */
using System.Windows.Controls;

namespace TelreRex.Client.Controls;

public partial class SpeedControl : UserControl
{
    public SpeedControl()
    {
        InitializeComponent();
    }
}
