/*
 * Code-behind for a Catel UserControl that only loads its XAML markup.
 */
using Catel.Windows.Controls;

namespace TelreRex.EventFeed.Views;

public partial class CarNumberSettingsView : UserControl
{
    public CarNumberSettingsView()
    {
        InitializeComponent();
    }
}
