/*
 * Code-behind for a XAML settings view with no logic of its own; its constructor only loads the
 * markup-defined layout.
 */
using System.Windows.Controls;

namespace TelreRex.Configurator.Views;

/// <summary>
/// Логика взаимодействия для VideoServerIntegrationSettingsView.xaml
/// </summary>
public partial class VideoServerIntegrationSettingsView
{
    #region Ctors

    public VideoServerIntegrationSettingsView() => InitializeComponent();

    #endregion
}
