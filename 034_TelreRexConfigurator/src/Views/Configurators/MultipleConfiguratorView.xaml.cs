/*
 * Code-behind for a user control whose behaviour lies wholly in its markup: the constructor only
 * calls InitializeComponent, which builds the element tree declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TelreRex.Configurator.ViewModels.Configurators;

namespace TelreRex.Configurator.Views.Configurators
{
    /// <summary>
    /// Логика взаимодействия для MultipleConfiguratorView.xaml
    /// </summary>
    public partial class MultipleConfiguratorView : UserControl
    {
        #region Constructors

        public MultipleConfiguratorView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
