/*
 * Code-behind for a Catel user control; the constructor only loads its XAML.
 */
using Catel.Windows.Controls;

namespace TelreRex.CompoundEvents.Views;

public partial class CompoundEventsView : UserControl
{
    public CompoundEventsView()
    {
        InitializeComponent();
    }

}
