/*
 * Plain WPF UserControl, not the Catel one; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace TelreRex.Client.Views;

public partial class EditableGridView : UserControl
{
    public EditableGridView()
    {
        InitializeComponent();
    }
}
