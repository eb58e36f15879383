using System.Windows.Controls;

namespace ConfigGUI.View;

/// <summary>
/// The channel editor (EditChannelViewModel): the menu of its areas and detector modules, the
/// video with the detector figures drawn over it, and Container, where the selected area's editor
/// opens.
/// </summary>
public partial class EditChannel : UserControl
{
    public EditChannel()
    {
        InitializeComponent();
        // The figure containers are shared by every channel editor: a page that is left lets go
        // of them, so that the next one can host them.
        Unloaded += (_, _) =>
        {
            PluginHost.Content = null;
            FacesHost.Content = null;
        };
    }
}
