/*
 * Code-behind for a Catel UserControl, named with global:: qualification; its constructor only
 * loads the XAML-declared layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Interaction logic for StorageRootView.xaml
    /// </summary>
    public partial class StorageRootView : global::Catel.Windows.Controls.UserControl
    {
        public StorageRootView()
        {
            this.InitializeComponent();
        }

    }
}
