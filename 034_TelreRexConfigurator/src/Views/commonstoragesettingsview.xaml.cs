/*
 * Code-behind for a Catel UserControl whose constructor only loads the layout declared in the
 * matching XAML.
 */
using System.Windows.Controls;
using Catel.IoC;
using Catel.Windows.Controls;
using TelreRex.UICommon;
using TelreRex.Configurator.SDK.UI;
using Catel.Services;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Interaction logic for CommonStorageSettingsView.xaml
    /// </summary>
    public partial class CommonStorageSettingsView : Catel.Windows.Controls.UserControl
    {
        public CommonStorageSettingsView() : base()
        {
            // InitializeComponent creates the XAML-defined elements, so it must run before any of
            // them is used.
            InitializeComponent();
        }
    }
}
