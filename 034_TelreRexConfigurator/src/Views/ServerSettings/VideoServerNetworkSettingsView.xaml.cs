using Catel.Windows.Controls;

namespace TelreRex.Configurator.Views.ServerSettings
{
    /// <summary>
    /// Логика взаимодействия для VideoServerNetworkSettingsView.xaml.
    /// </summary>
    public partial class VideoServerNetworkSettingsView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoServerNetworkSettingsView"/> class.
        /// </summary>
        public VideoServerNetworkSettingsView()
        {
            // Derives from Catel's UserControl rather than WPF's, so Catel manages this view's
            // view model.
            InitializeComponent();
        }

        #endregion
    }
}
