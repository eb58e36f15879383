/*
 * WPF user control with no behavior beyond building its content.
 */
using System.Windows.Controls;

namespace TelreRex.Client.Resources;

public partial class ScreenLayout : UserControl
{
    /// <summary>
    /// ScreenLayout
    /// </summary>
    public ScreenLayout()
    {
        this.InitializeComponent();
    }
}
