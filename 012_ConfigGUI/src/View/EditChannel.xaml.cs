using System.Windows.Controls;
using ConfigGUI.ViewModel.EditChannelModules.Module;

namespace ConfigGUI.View;

/// <summary>
/// The channel editor (EditChannelViewModel): the menu of its areas and detector modules, the
/// video with the detector figures drawn over it (the shared containers of
/// AnalyticsModuleCommonViewModel), and Container, where the selected area's editor opens. A click
/// on the frame picks a colour for the colour row whose "Выбор цвета" is on (FrameColorPick).
/// </summary>
public partial class EditChannel : UserControl
{
    public EditChannel()
    {
        InitializeComponent();
        FrameImage.MouseLeftButtonDown += FrameColorPick.OnFrameClick;
        Loaded += (_, _) =>
        {
            Host(PluginHost, AnalyticsModuleCommonViewModel.PluginContainer);
            Host(FacesHost, AnalyticsModuleCommonViewModel.FacesModulesContainer);
        };
        Unloaded += (_, _) =>
        {
            PluginHost.Content = null;
            FacesHost.Content = null;
        };
    }

    /// <summary>
    /// A shared container has one parent at a time: an editor page that is still open lets go of it.
    /// </summary>
    private static void Host(ContentControl host, ContentControl container)
    {
        if (container.Parent is ContentControl previous && previous != host)
            previous.Content = null;
        host.Content = container;
    }
}
