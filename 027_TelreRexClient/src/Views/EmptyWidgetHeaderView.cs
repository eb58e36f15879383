/*
 * Standard WPF UserControl whose constructor merely loads the XAML declared alongside it.
 */
using System.Windows.Controls;

namespace TelreRex.Client.Views;

public partial class EmptyWidgetHeaderView : UserControl
{
    public EmptyWidgetHeaderView()
    {
        InitializeComponent();
    }
}
