/*
 * Code-behind that only loads its XAML content on construction.
 */
using System.Windows.Controls;

namespace ConfigGUI.View;

public partial class ExternalSourceSnapshotView : UserControl
{
    public ExternalSourceSnapshotView()
    {
        InitializeComponent();
    }
}
