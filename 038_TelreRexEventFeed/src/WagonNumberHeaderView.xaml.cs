using System.Windows.Controls;

namespace TelreRex.EventFeed
{
    /// <summary>
    /// Interaction logic for WagonNumberHeaderView.xaml
    /// </summary>
    public partial class WagonNumberHeaderView : UserControl
    {
        public WagonNumberHeaderView()
        {
            // Only loads the XAML, which declares an empty control.
            InitializeComponent();
        }
    }
}
