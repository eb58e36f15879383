/*
 * Catel UserControl code-behind whose constructor only loads the compiled markup.
 */
using Catel.Windows.Controls;

namespace TelreRex.EventFeed.Views;

public partial class CarNumberWidgetView : UserControl
{
    public CarNumberWidgetView()
    {
        InitializeComponent();
    }
}
