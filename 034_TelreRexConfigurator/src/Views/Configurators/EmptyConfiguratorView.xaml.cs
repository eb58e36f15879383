/*
 * Code-behind for a user control with no logic of its own; the constructor only builds the element
 * tree from its XAML.
 */
using System.Windows.Controls;

namespace TelreRex.Configurator.Views.Configurators
{
    /// <summary>
    /// Логика взаимодействия для EmptyConfiguratorView.xaml
    /// </summary>
    public partial class EmptyConfiguratorView : UserControl
    {
        public EmptyConfiguratorView()
        {
            InitializeComponent();
        }
    }
}
