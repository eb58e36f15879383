using Catel.Windows.Controls;

namespace TelreRex.EventFeed.Views
{
    /// <summary>
    /// Interaction logic for NowInParkingView.xaml
    /// </summary>
    public partial class NowInParkingView : UserControl
    {
        /// <summary>
        /// Derives from Catel's UserControl rather than the WPF one.
        /// </summary>
        public NowInParkingView()
        {
            InitializeComponent();
        }
    }
}
