/*
 * Code-behind for a Catel user control whose constructor only loads the content defined in its
 * XAML.
 */
using System.Windows.Controls;

namespace TelreRex.Client.Views;

/// <summary>
/// Interaction logic for MkvExportFailureResultTemplate.xaml
/// </summary>
public partial class MkvExportFailureResultTemplate : Catel.Windows.Controls.UserControl
{
    public MkvExportFailureResultTemplate()
    {
        InitializeComponent();
    }
}
