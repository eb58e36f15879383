/*
 * Code-behind for a XAML settings view with no logic of its own; its constructor only loads the
 * layout and controls defined in markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views;

/// <summary>
/// Логика взаимодействия для VideoServerNetworkAdapterSettingsView.xaml
/// </summary>
public partial class VideoServerNetworkAdapterSettingsView
{
    #region Ctors

    public VideoServerNetworkAdapterSettingsView() => InitializeComponent();

    #endregion
}
