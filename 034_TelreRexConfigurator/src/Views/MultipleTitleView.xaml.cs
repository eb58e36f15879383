using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views;

/// <summary>
/// Interaction logic for MultipleTitleView.xaml
/// </summary>
public partial class MultipleTitleView : UserControl
{
    /// <summary>
    /// Title view with no code-behind logic.
    /// </summary>
    public MultipleTitleView()
    {
        // Builds the controls declared in the XAML.
        InitializeComponent();
    }
}
