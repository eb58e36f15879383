/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Controls;

public partial class ObjectsFilterView : UserControl
{
    public ObjectsFilterView()
    {
        InitializeComponent();
    }
}
