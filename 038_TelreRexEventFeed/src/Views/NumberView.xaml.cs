/*
 * Standard WPF UserControl; its code-behind only loads the XAML markup.
 */
using System.Windows.Controls;

namespace TelreRex.EventFeed.Views;

public partial class NumberView : UserControl
{
    public NumberView()
    {
        InitializeComponent();
    }
}
