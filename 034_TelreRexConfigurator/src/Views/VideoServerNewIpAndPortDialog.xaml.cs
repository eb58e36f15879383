/*
 * Code-behind for a Catel user control with no logic of its own; the fields and bindings it shows
 * are declared in XAML, which the constructor loads.
 */
using TelreRex.Configurator.Interfaces;
using TelreRex.Configurator.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Catel.Windows.Controls;

namespace TelreRex.Configurator.Views
{
    using TelreRex.UICommon;

    /// <summary>
    /// Interaction logic for VideoServerNewIpAndPortDialog.xaml
    /// </summary>
    public partial class VideoServerNewIpAndPortDialog : Catel.Windows.Controls.UserControl
    {
        public VideoServerNewIpAndPortDialog()
        {
            this.InitializeComponent();
        }      
    }
}
