using MahApps.Metro.Controls.Dialogs;

namespace TelreRex.Client.Views
{
    /// <summary>
    /// Interaction logic for AdvertisingView.xaml
    /// </summary>
    public partial class AdvertisingView : BaseMetroDialog
    {
        /// <summary>
        /// Dialog content and bindings are defined in the XAML.
        /// </summary>
        public AdvertisingView()
        {
            InitializeComponent();
        }
    }
}
