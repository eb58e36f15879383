/*
 * Code-behind for a WPF user control whose constructor only builds its XAML; nothing else is
 * defined here.
 */
using ConfigGUI.ViewModel;
using ConfigGUI.ViewModel.EditChannelModules;
using System.Windows.Controls;

namespace ConfigGUI.View.EditChannelModules;

/// <summary>
/// Логика взаимодействия для EditChannelsServices.xaml
/// </summary>
public partial class EditChannelsServices : UserControl
{
    public EditChannelsServices()
    {
        InitializeComponent();
    }
}
