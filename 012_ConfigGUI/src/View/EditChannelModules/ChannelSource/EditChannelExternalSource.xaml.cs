using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules.ChannelSource;

/// <summary>
/// Interaction logic for EditChannelExternalSource.xaml
/// </summary>
public partial class EditChannelExternalSource : UserControl
{
    /// <summary>
    /// Code-behind only loads the markup and adds no logic of its own.
    /// </summary>
    public EditChannelExternalSource()
    {
        InitializeComponent();
    }
}
