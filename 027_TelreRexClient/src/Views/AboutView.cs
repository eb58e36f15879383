/*
 * Catel user control whose constructor only loads its XAML-declared content through
 * InitializeComponent.
 */
using Catel.Windows.Controls;

namespace TelreRex.Client.Views;

public partial class AboutView : UserControl
{
    public AboutView()
    {
        InitializeComponent();
    }
}
