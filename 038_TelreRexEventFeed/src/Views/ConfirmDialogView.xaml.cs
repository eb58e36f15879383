/*
 * Plain WPF UserControl code-behind; the constructor only loads its markup.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace TelreRex.EventFeed.Views;

public partial class ConfirmDialogView : UserControl
{
    public ConfirmDialogView()
    {
        InitializeComponent();
    }
}
