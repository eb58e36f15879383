/*
 * The constructor only loads the compiled markup; no logic is added.
 */
using System.Windows.Controls;

namespace ConfigGUI.View;

public partial class PreparePersonsView : UserControl
{
    public PreparePersonsView() => InitializeComponent();
}
