/*
 * Code-behind for the wagon number widget view, a Catel user control whose constructor just loads
 * its XAML markup.
 */
namespace TelreRex.EventFeed.Views
{
    using System.Windows;
    using Catel.Windows.Controls;

    /// <summary>
    /// Interaction logic for WagonNumberWidgetView.xaml
    /// </summary>
    public partial class WagonNumberWidgetView : UserControl
    {
        #region Constructors

        public WagonNumberWidgetView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
