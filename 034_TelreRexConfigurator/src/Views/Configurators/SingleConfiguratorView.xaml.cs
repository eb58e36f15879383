/*
 * Code-behind for a user control with no code of its own beyond the constructor, which calls
 * InitializeComponent to build the element tree declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TelreRex.Configurator.NetworkSettings.BindingConfiguration;

namespace TelreRex.Configurator.Views.Configurators
{
    /// <summary>
    /// Логика взаимодействия для SingleConfiguratorView.xaml.
    /// </summary>
    public partial class SingleConfiguratorView : UserControl
    {
        #region Constructors

        public SingleConfiguratorView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
