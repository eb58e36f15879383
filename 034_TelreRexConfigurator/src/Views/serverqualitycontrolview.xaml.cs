/*
 * Code-behind for a Catel UserControl whose constructor only loads its XAML layout and adds no
 * behaviour of its own.
 */
using System.Windows.Controls;
using Catel.Data;
using Catel.IoC;
using Catel.Services;
using TelreRex.Configurator.SDK.Logging;
using TelreRex.Configurator.SDK.UI;
using TelreRex.Configurator.Services;
using TelreRex.Configurator.Support.Validation;
using TelreRex.Configurator.ViewModels.Configurators.VideoServerSettings;

namespace TelreRex.Configurator.Views
{
    public partial class ServerQualityControlView : Catel.Windows.Controls.UserControl
    {
        public ServerQualityControlView() : base()
        {
            // Everything the view shows is built by this call from its XAML.
            InitializeComponent();
        }
    }
}
