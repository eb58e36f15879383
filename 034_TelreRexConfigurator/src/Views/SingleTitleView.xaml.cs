using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views;

/// <summary>
/// Interaction logic for SingleTitleView.xaml
/// </summary>
public partial class SingleTitleView : UserControl
{
    /// <summary>
    /// Title view with no code-behind logic.
    /// </summary>
    public SingleTitleView()
    {
        // Builds the controls declared in the XAML.
        InitializeComponent();
    }
}
