/*
 * Code-behind for the wagon number settings view; the constructor only loads its XAML.
 */
namespace TelreRex.EventFeed.Views
{
    using System.Windows;
    using Catel.Windows.Controls;

    public partial class WagonNumberSettingsView : UserControl
    {
        #region Constructors

        public WagonNumberSettingsView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
