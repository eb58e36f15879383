/*
 * Code-behind whose constructor only loads the events view's XAML-defined content.
 */
using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.ChannelSource;

/// <summary>
/// Interaction logic for EditExternalSourceEventsView.xaml
/// </summary>
public partial class EditExternalSourceEventsView : UserControl
{
    public EditExternalSourceEventsView()
    {
        InitializeComponent();
    }
}
