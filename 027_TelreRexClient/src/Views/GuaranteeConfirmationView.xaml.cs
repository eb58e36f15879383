/*
 * Code-behind for a MahApps Metro dialog that only loads its XAML layout when constructed.
 */
using MahApps.Metro.Controls.Dialogs;

namespace TelreRex.Client.Views
{
    /// <summary>
    /// Interaction logic for GuaranteeConfirmationView.xaml
    /// </summary>
    public partial class GuaranteeConfirmationView : BaseMetroDialog
    {
        public GuaranteeConfirmationView()
        {
            InitializeComponent();
        }
    }
}
