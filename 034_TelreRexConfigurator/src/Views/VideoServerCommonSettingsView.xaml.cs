/*
 * Code-behind for a XAML settings view; its constructor only loads the markup-defined layout.
 */
namespace TelreRex.Configurator.Views;

public partial class VideoServerCommonSettingsView
{
    #region Ctors

    public VideoServerCommonSettingsView() => InitializeComponent();

    #endregion
}
