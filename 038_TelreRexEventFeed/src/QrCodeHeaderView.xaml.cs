using System.Windows.Controls;

namespace TelreRex.EventFeed
{
    /// <summary>
    /// Interaction logic for QrCodeHeaderView.xaml
    /// </summary>
    public partial class QrCodeHeaderView : UserControl
    {
        public QrCodeHeaderView()
        {
            // Only loads the XAML, which declares an empty control.
            InitializeComponent();
        }
    }
}
