using Catel.Windows.Controls;

namespace TelreRex.EventFeed.Views
{
    /// <summary>
    /// Interaction logic for FindParkingView.xaml
    /// </summary>
    public partial class FindParkingView : UserControl
    {
        /// <summary>
        /// Derives from Catel's UserControl rather than the WPF one.
        /// </summary>
        public FindParkingView()
        {
            InitializeComponent();
        }
    }
}
