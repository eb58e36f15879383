/*
 * Code-behind for a WPF user control whose constructor only builds the controls declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace ConfigGUI.View.EditChannelModules
{
    /// <summary>
    /// Логика взаимодействия для EditChannelCommon.xaml
    /// </summary>
    public partial class EditChannelCommon : UserControl
    {
        public EditChannelCommon()
        {
            InitializeComponent();
        }
    }
}
