using System.Windows.Controls;

namespace TelreRex.Configurator.Views
{
    /// <summary>
    /// Interaction logic for VideoServerTitleView.xaml
    /// </summary>
    public partial class VideoServerTitleView : UserControl
    {
        /// <summary>
        /// Title view with no code-behind logic.
        /// </summary>
        public VideoServerTitleView()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
